/*
 * Adds two helpers to a sqlite-net connection: one checks whether a mapped table is missing
 * columns, and one inserts or replaces many objects and returns the total row count. The check
 * compares the model mapping with the live table schema.
 */
using System;
using System.Collections;
using SQLite;

namespace DralaTec.Extensions
{
    public static class SQLiteExtension
    {
        /// <summary>
        /// Returns true as soon as one mapped column has no same-named column in the table; a
        /// missing column whose type lies outside the System namespaces, such as an enum declared
        /// in the app, does not count.
        /// </summary>
        public static bool TableRequiresUpdate(this SQLiteConnection conn, Type type)
        {
            // Get mapping from model
            var map = conn.GetMapping(type);

            // Get table info from database
            var tableInfo = conn.GetTableInfo(map.TableName);

            foreach (TableMapping.Column col in map.Columns)
            {
                bool found = false;
                foreach (SQLiteConnection.ColumnInfo tableCol in tableInfo)
                {
                    // Case-insensitive match just in case (e.g. "MyTable" vs "myTable")
                    found = (string.Compare(col.Name, tableCol.Name, StringComparison.OrdinalIgnoreCase)
                             == 0);
                    if (found)
                        break;
                }

                // A nullable int counts as a System type, so a missing int? column also returns
                // true.
                if (!found && col.ColumnType.Namespace.StartsWith("System"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Totals the counts returned by InsertOrReplace, e.g. three objects that each change one
        /// row give 3.
        /// </summary>
        public static int InsertOrReplaceAll(this SQLiteConnection conn, IEnumerable objects, bool runInTransaction = true)
        {
            int changedRows = 0;
            if (runInTransaction)
            {
                // In a transaction, an exception rolls back all the rows written by this call and
                // is then rethrown.
                conn.RunInTransaction(delegate
                {
                    foreach (object item in objects)
                    {
                        changedRows += conn.InsertOrReplace(item);
                    }
                });
            }
            else
            {
                foreach (object item in objects)
                {
                    changedRows += conn.InsertOrReplace(item);
                }
            }
            return changedRows;
        }
    }
}
