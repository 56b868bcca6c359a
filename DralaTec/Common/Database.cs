/*
 * Keeps a local SQLite copy of the server's master data, one table per model type named in
 * AppConfig.OfflineClasses, and records when each table was fetched in a sync file of
 * "Name;ticks;" pairs. SyncDatabase is the entry point. With no sync file or no stamps, it drops,
 * recreates and fills every table through DownloadAllData. Otherwise it compares local stamps with
 * the server's and, per table, fetches newer rows, refetches all rows after a schema change, or
 * reloads tables the server gives no stamp for. Stamps are written only after the rows are in.
 * Every method shares one lazily opened connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using DralaTec.Configs;
using DralaTec.Models;
using Newtonsoft.Json;
using SQLite;

namespace DralaTec.Common
{
    public class Database
    {
        /// <summary>
        /// Opens the one shared connection on first use, at AppConfig.DBFileName inside the
        /// ApplicationData folder; CreateDirectory has no effect when that folder already exists.
        /// </summary>
        public static SQLiteConnection DatabaseConnection
        {
            get
            {
                if (databaseConnection == null)
                {
                    var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    var path = Path.Combine(folderPath, AppConfig.DBFileName);
                    
                    Directory.CreateDirectory(folderPath);

                    databaseConnection = new SQLiteConnection(path);
                }

                return databaseConnection;
            }
        }

        /// <summary>
        /// Prefix for turning a class name from AppConfig.OfflineClasses into a type, so "OMCode"
        /// becomes "DralaTec.Models.OMCode". Type.GetType with a name that carries no assembly
        /// looks only in the calling assembly and mscorlib, and returns null otherwise.
        /// </summary>
        public static string Namespace = "DralaTec.Models";

        private static SQLiteConnection databaseConnection;

        /// <summary>
        /// Created on first access; it holds no state of its own, as the connection is static.
        /// </summary>
        public static Database Current
        {
            get { return current ?? (current = new Database()); }
        }

        private static Database current;

        public Database()
        {

        }

        /// <summary>
        /// Drops and recreates the SyncRecord and HierarchicalObject tables, so every row in them,
        /// queued outbox records included, is lost and the new tables follow the current model
        /// columns.
        /// </summary>
        public void UpdateDBSchema()
        {
            DatabaseConnection.DropTable(DatabaseConnection.GetMapping(typeof(SyncRecord)));
            DatabaseConnection.CreateTable(typeof(SyncRecord));
            DatabaseConnection.DropTable(DatabaseConnection.GetMapping(typeof(HierarchicalObject)));
            DatabaseConnection.CreateTable(typeof(HierarchicalObject));
        }

        /// <summary>
        /// Returns void, so callers learn the outcome only through the callbacks: errorCallback
        /// gets Resources.Errors.MasterdataError, and progressCallback gets the fraction of tables
        /// started, rising to 1.
        /// </summary>
        public async void SyncDatabase(Action successfulCallback, Action<string> errorCallback, Action<decimal> progressCallback)
        {
            string currentTableName = string.Empty;
            // The server's stamps come as one string in the same "Name;ticks;" form as the local
            // file and are parsed by ProcessTimeStampsData.
            AppSession.DBTablesSyncTimings = await OnlineService.Instance.GetMasterDataSyncDateTime(AppConfig.OfflineClasses);
            // An empty sync file holds no stamps, so it counts as no file.
            if (!FileManager.Instance.FileExistsInApplicationData(AppConfig.DBSyncFileName) || GetTimeStamps() == null)
            {
                try
                {
                    // A failed full download has already dropped every offline table and written
                    // no sync file, so the next call takes this branch again.
                    var downloadSuccess = await DownloadAllData(progressCallback);
                    if (!downloadSuccess)
                    {
                        errorCallback.Invoke(Resources.Errors.MasterdataError);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    LocalErrorLogManager.Instance.LogException(ex);
                }
            }
            else
            {
                try
                {
                    var timeStampsDict = GetTimeStamps();
                    var serverTimeStampsDict = ProcessTimeStampsData(AppSession.DBTablesSyncTimings);
                    // Holds new stamps only for tables synced in this run; the others keep their
                    // old values in the file.
                    var timeStampsToBeUpdatedDict = new Dictionary<string, long>();
                    var tableRequiresUpdate = false;
                    if (timeStampsDict != null && serverTimeStampsDict != null)
                    {
                        var classesListDict = new Dictionary<string, Tuple<DateTime, bool>>();
                        var toAlwaysBeUpdatedTables = new Dictionary<string, DateTime>();
                        // A class added after the first download has no stamp yet: it starts at 0,
                        // so it is created and fetched like a table whose schema changed.
                        foreach (var offlineClass in AppConfig.OfflineClasses)
                        {
                            if (!timeStampsDict.ContainsKey(offlineClass))
                            {
                                timeStampsDict.Add(offlineClass, 0);
                            }
                        }
                        // Sorts each table. A server stamp newer than the local one, or a schema
                        // change, means fetch. A name the server does not report means drop and
                        // reload in full. Anything else is skipped. For example local 100 and
                        // server 200 fetches rows since the local time, while 200 and 200 does
                        // nothing.
                        foreach (var item in timeStampsDict)
                        {
                            currentTableName = item.Key;
                            var ty = Type.GetType(string.Format("{0}.{1}", Database.Namespace, item.Key));
                            tableRequiresUpdate = TableRequiresUpdate(ty);
                            if (serverTimeStampsDict.ContainsKey(item.Key) && (serverTimeStampsDict[item.Key] > item.Value || tableRequiresUpdate))
                            {
                                // Local ticks become the DateTime for the timestamp filter; a
                                // stamp of 0 gives DateTime.MinValue.
                                classesListDict.Add(item.Key, new Tuple<DateTime, bool>(new DateTime(item.Value), tableRequiresUpdate));
                            }
                            else if (!serverTimeStampsDict.ContainsKey(item.Key))
                            {
                                toAlwaysBeUpdatedTables.Add(item.Key, new DateTime(item.Value));
                            }
                        }
                        int count = 0;
                        // Progress counts both groups, so 2 tables to fetch and 1 to reload give
                        // 1/3, 2/3 and 1; with none, neither loop runs and nothing divides by 0.
                        int totalClasses = classesListDict.Count + toAlwaysBeUpdatedTables.Count;

                        if (classesListDict != null)
                        {
                            foreach (var kvp in classesListDict)
                            {
                                currentTableName = kvp.Key;
                                progressCallback.Invoke((decimal)++count / totalClasses);
                                var result = await SyncAndUpdateTable(kvp.Key, kvp.Value.Item1, kvp.Value.Item2);
                                if (result)
                                {
                                    // Stores the server's stamp rather than the device clock, so
                                    // next run the two are equal and the table is skipped until
                                    // the server's stamp moves on.
                                    timeStampsToBeUpdatedDict.Add(kvp.Key, serverTimeStampsDict[kvp.Key]);
                                }
                                else
                                {
                                    errorCallback.Invoke(Resources.Errors.MasterdataError);
                                    // Returning here skips SetTimeStamps, so tables already
                                    // fetched in this run keep their old stamps and are fetched
                                    // again next time, where InsertOrReplace overwrites rows with
                                    // the same key.
                                    return;
                                }
                            }
                        }
                        if (toAlwaysBeUpdatedTables != null && toAlwaysBeUpdatedTables.Count > 0)
                        {
                            foreach (var item in toAlwaysBeUpdatedTables)
                            {
                                currentTableName = item.Key;
                                progressCallback.Invoke((decimal)++count / totalClasses);
                                var client = OnlineService.ClientWithCompression;
                                // Drops the first two characters of the class name to form the
                                // route, so "OMVendor" requests api/MasterData/Vendor.
                                var tableName = item.Key.Substring(2);
                                var ty = Type.GetType(string.Format("{0}.{1}", Database.Namespace, item.Key));
                                // With no server stamp there is nothing to compare, so the table
                                // is emptied by drop and create, filled with every row, and
                                // stamped with the device clock.
                                DatabaseConnection.DropTable(DatabaseConnection.GetMapping(ty));
                                DatabaseConnection.CreateTable(ty);
                                var uri = new Uri(AppConfig.WebAPIUrl + $"api/MasterData/{tableName}");
                                HttpResponseMessage response = await client.GetAsync(uri);
                                string responseString = await response.Content.ReadAsStringAsync();
                                var list = JsonConvert.DeserializeObject(responseString, ty.MakeArrayType());
                                DatabaseConnection.InsertAll((IList)list, ty, true);
                                timeStampsToBeUpdatedDict.Add(item.Key, DateTime.Now.Ticks);
                            }
                        }
                    }

                    foreach (var kv in timeStampsToBeUpdatedDict)
                    {
                        // Merges the new stamps into the full local set, so the file is rewritten
                        // with every table, not only the updated ones.
                        timeStampsDict[kv.Key] = timeStampsToBeUpdatedDict[kv.Key];
                    }

                    SetTimeStamps(timeStampsDict);
                }
                catch (Exception ex)
                {
                    // currentTableName names the table being handled when the exception was
                    // thrown, for the log.
                    var exceptionDataDict = new Dictionary<string, string>();
                    exceptionDataDict.Add("Table", currentTableName);
                    LocalErrorLogManager.Instance.LogException(ex, exceptionDataDict);
                    errorCallback.Invoke(Resources.Errors.MasterdataError);
                    return;
                }
            }
            // Clears the server stamps kept in AppSession once the run is done.
            AppSession.DBTablesSyncTimings = "";
            successfulCallback.Invoke();
        }

        /// <summary>
        /// Returns false instead of throwing, after logging the table name, so SyncDatabase can
        /// stop and report one error.
        /// </summary>
        private async Task<bool> SyncAndUpdateTable(string typeName, DateTime? localTimeStamp, bool tableRequiresUpdate)
        {
            try
            {
                var ty = Type.GetType(string.Format("{0}.{1}", Database.Namespace, typeName));
                // After a schema change the table is fetched in full, so the timestamp filter is
                // dropped; it is rebuilt only once the rows are in, so a failed fetch leaves it as
                // it was, and the next sync tries again.
                if (tableRequiresUpdate)
                {
                    localTimeStamp = null;
                }
                var client = OnlineService.ClientWithCompression;
                var tableName = typeName.Substring(2);
                string urlString = $"api/MasterData/{tableName}";
                if (localTimeStamp != null)
                {
                    // The invariant culture keeps the date text the same whatever the device's
                    // culture settings.
                    urlString += $"?timestamp={localTimeStamp?.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)}";
                }
                var uri = new Uri(AppConfig.WebAPIUrl + urlString);
                HttpResponseMessage response = await client.GetAsync(uri);
                string responseString = await response.Content.ReadAsStringAsync();

                // The body is read as a JSON array of the model type; MakeArrayType turns OMCode
                // into OMCode[].
                var list = JsonConvert.DeserializeObject(responseString, ty.MakeArrayType());
                // Drop and create come after the fetch and parse, so an exception above leaves the
                // old table and its rows in place.
                if (tableRequiresUpdate)
                {
                    DatabaseConnection.DropTable(DatabaseConnection.GetMapping(ty));
                    DatabaseConnection.CreateTable(ty);
                }
                // Rows are only inserted or overwritten by primary key here, never deleted.
                InsertOrReplaceAll((IList)list, ty, true);
                return true;
            }
            catch (Exception ex)
            {
                var exceptionDataDict = new Dictionary<string, string>();
                exceptionDataDict.Add("Table", typeName);
                LocalErrorLogManager.Instance.LogException(ex, exceptionDataDict);
                return false;
            }
        }

        /// <summary>
        /// Adds up the counts InsertOrReplace returns; inside a transaction, an exception on any
        /// row rolls back every row of this call.
        /// </summary>
        public int InsertOrReplaceAll(IEnumerable objects, Type t, bool runInTransaction = true)
        {
            var changedRows = 0;
            if (runInTransaction)
            {
                DatabaseConnection.RunInTransaction(() =>
                {
                    foreach (var item in objects)
                    {
                        changedRows += DatabaseConnection.InsertOrReplace(item, t);
                    }
                });
            }
            else
            {
                foreach (var item in objects)
                {
                    changedRows += DatabaseConnection.InsertOrReplace(item, t);
                }
            }
            return changedRows;
        }

        /// <summary>
        /// Writes the stamps as "Name;ticks;" pairs, so OMCode 5 and OMRole 7 give
        /// "OMCode;5;OMRole;7;", and returns FileManager's result.
        /// </summary>
        private bool SetTimeStamps(Dictionary<string, long> timeStamps)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var kvp in timeStamps)
            {
                sb.Append(kvp.Key + ";" + kvp.Value.ToString() + ";");
            }
            return FileManager.Instance.WriteDataFile(sb.ToString(), AppConfig.DBSyncFileName);
        }

        /// <summary>
        /// Used when there are no local stamps: every offline table is dropped, recreated and
        /// filled in full, in AppConfig.OfflineClasses order, and stamped with the device clock
        /// after its rows are in.
        /// </summary>
        private async Task<bool> DownloadAllData(Action<decimal> progressCallback)
        {
            string currentTableName = string.Empty;

            StringBuilder sb = new StringBuilder();
            try
            {
                int count = 0;
                int totalClasses = AppConfig.OfflineClasses.Length;
                DateTime start = DateTime.Now;
                foreach (var item in AppConfig.OfflineClasses)
                {
                    currentTableName = item;
                    progressCallback.Invoke((decimal)++count / totalClasses);
                    var client = OnlineService.ClientWithCompression;
                    var tableName = item.Substring(2);
                    var ty = Type.GetType(string.Format("{0}.{1}", Database.Namespace, item));
                    DatabaseConnection.DropTable(DatabaseConnection.GetMapping(ty));
                    DatabaseConnection.CreateTable(ty);
                    var uri = new Uri(AppConfig.WebAPIUrl + $"api/MasterData/{tableName}");
                    HttpResponseMessage response = await client.GetAsync(uri);
                    string responseString = await response.Content.ReadAsStringAsync();

                    var list = JsonConvert.DeserializeObject(responseString, ty.MakeArrayType());
                    DatabaseConnection.InsertAll((IList)list, ty, true);

                    var currDateTimeTicks = DateTime.Now.Ticks;
                    sb.Append(FormatTimeStamp(ty, currDateTimeTicks));
                }
                DateTime end = DateTime.Now;
                TimeSpan timeTaken = end.Subtract(start);
                Console.WriteLine(timeTaken.TotalMilliseconds);
                // The sync file is written once, after the last table, so a failure part-way
                // leaves no stamps at all.
                FileManager.Instance.WriteDataFile(sb.ToString(), AppConfig.DBSyncFileName);
                return true;
            }
            catch (Exception ex)
            {
                var exceptionDataDict = new Dictionary<string, string>();
                exceptionDataDict.Add("Table", currentTableName);
                LocalErrorLogManager.Instance.LogException(ex, exceptionDataDict);
                // On failure every offline table is dropped, including ones already filled, so no
                // partial master data stays.
                foreach (var item in AppConfig.OfflineClasses)
                {
                    var ty = Type.GetType(string.Format("{0}.{1}", Database.Namespace, item));
                    DatabaseConnection.DropTable(DatabaseConnection.GetMapping(ty));
                }
                return false;
            }
        }

        /// <summary>
        /// ty.Name is the simple class name, the same string nameof gives in
        /// AppConfig.OfflineClasses, so these stamps match the keys compared later.
        /// </summary>
        private string FormatTimeStamp(Type ty, long datetimeTicks)
        {
            return ty.Name + ";" + datetimeTicks.ToString() + ";";
        }

        /// <summary>
        /// Returns null when the file has no content, which SyncDatabase treats as no file.
        /// </summary>
        private Dictionary<string, long> GetTimeStamps()
        {
            var dataContent = FileManager.Instance.GetDataFromFile(AppConfig.DBSyncFileName);
            if (!string.IsNullOrEmpty(dataContent))
            {
                return ProcessTimeStampsData(dataContent);
            }
            return null;
        }

        /// <summary>
        /// Trims the last ';', splits on ';' and reads the parts as name and ticks pairs:
        /// "OMCode;5;OMRole;x;" gives OMCode 5 and OMRole 0. A stamp that does not parse becomes 0,
        /// older than any positive server stamp, so that table is fetched again.
        /// </summary>
        private Dictionary<string, long> ProcessTimeStampsData(string timeStampsData)
        {
            if (!string.IsNullOrEmpty(timeStampsData))
            {
                var timeStamps = new Dictionary<string, long>();
                timeStampsData = timeStampsData.TrimEnd(';');
                var keyValuePairs = timeStampsData.Split(';');
                for (var i = 0; i < keyValuePairs.Length; i += 2)
                {
                    long timeStampTicks;
                    if (long.TryParse(keyValuePairs[i + 1], out timeStampTicks))
                    {
                        timeStamps.Add(keyValuePairs[i], timeStampTicks);
                    }
                    else
                    {
                        timeStamps.Add(keyValuePairs[i], 0);
                    }
                }
                return timeStamps;
            }
            return null;
        }

        /// <summary>
        /// True when a model column is missing from the table on disk, compared without case, and
        /// its type is in a System namespace, such as a new int or string property. For a table
        /// that does not exist GetTableInfo returns no columns, so any such column gives true.
        /// </summary>
        public bool TableRequiresUpdate(Type ty)
        {
            TableMapping map = DatabaseConnection.GetMapping(ty);
            var existingCols = DatabaseConnection.GetTableInfo(map.TableName);
            foreach (var column in map.Columns)
            {
                bool found = false;
                foreach (var existingCol in existingCols)
                {
                    found = (string.Compare(column.Name, existingCol.Name, StringComparison.OrdinalIgnoreCase) == 0);
                    if (found)
                        break;
                }
                if (!found)
                {
                    var columnTypeNamespace = column.ColumnType.Namespace;
                    //Check if it is basic type
                    if (columnTypeNamespace.StartsWith("System"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
