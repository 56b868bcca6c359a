/*
 * Reads and writes the app's local SQLite store through a single lazily created instance, taking
 * the connection from Database.DatabaseConnection on every access. Most methods build SQL text
 * with string.Format, splice table names, column names, ids and type codes into it, bind the rest
 * through ? placeholders from the trailing Query arguments, and map rows to model types with the
 * sqlite-net Query and Table API. Many lookups take an includingID that is ORed outside the main
 * filter, so the row with that id comes back even when it is soft-deleted (IsDeleted != 0) or
 * otherwise filtered out. The accessibility queries follow the user's positions through roles and
 * role functions whose ObjectTypeName matches, then widen the assigned locations or equipment to
 * their descendants by HierarchyPath prefix or by recursive ParentID walks. The sync helpers keep
 * a table of SyncRecord rows read oldest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DralaTec.Enums;
using DralaTec.Extensions;
using DralaTec.Models;

namespace DralaTec.Common
{
    /// <summary>
    /// Singleton data-access facade; callers reach it only through Instance, and it holds no state
    /// besides that instance.
    /// </summary>
    public class OfflineService
    {
        /// <summary>
        /// Set on the first read of Instance and returned unchanged after that.
        /// </summary>
        private static OfflineService instance;
        /// <summary>
        /// Read from Database.DatabaseConnection on each use and never cached, so every call runs
        /// on whatever connection Database holds at that moment.
        /// </summary>
        private SQLite.SQLiteConnection db
        {
            get
            {
                return Database.DatabaseConnection;
            }
        }

        public static OfflineService Instance
        {
            get
            {
                return instance ?? (instance = new OfflineService());
            }
        }

        /// <summary>
        /// Private so that Instance is the only way to get an object.
        /// </summary>
        private OfflineService()
        {
        }

        /// <summary>
        /// Loads one row of foreignType by ObjectID, using the type's Name as the table name.
        /// GetMapping makes the untyped Query return instances of foreignType. The result is the
        /// first row, or null when nothing matches. For example, OMLocation with key K runs SELECT
        /// * FROM OMLocation WHERE ObjectID = 'K'.
        /// </summary>
        public object GetOneToOne(Type foreignType, Guid foreignKey)
        {
            // The key is inlined as a quoted string in Guid's default hyphenated form, so a match
            // depends on the column holding that same text.
            string query = string.Format("SELECT * FROM {0} WHERE ObjectID = '{1}'", foreignType.Name, foreignKey.ToString());
            List<object> result = db.Query(db.GetMapping(foreignType), query);
            if (result != null && result.Count > 0)
            {
                return result[0];
            }
            return null;
        }

        /// <summary>
        /// Returns every foreignType row whose column named inverseForeignKeyName equals the key.
        /// The column name is inserted verbatim and must be a real column of that table. Query
        /// returns an empty list when nothing matches.
        /// </summary>
        public List<object> GetOneToMany(Type foreignType, string inverseForeignKeyName, Guid inverseForeignKey)
        {
            string query = string.Format("SELECT * FROM {0} WHERE {1} = '{2}'", foreignType.Name, inverseForeignKeyName, inverseForeignKey.ToString());
            return db.Query(db.GetMapping(foreignType), query);
        }

        /// <summary>
        /// Walks a link table from owner rows (type) to related rows (foreignType) and returns only
        /// the related columns (t1.*). Without keyObjectID it returns the related rows of every
        /// owner, so a row linked from several owners appears once per link.
        /// </summary>
        public List<object> GetManyToMany(Type type, Type foreignType, string intermediateTableName, string keyName, string foreignKeyName, string keyObjectID = null)
        {
            // Placeholder {3} is keyName (the link column pointing at the owner) and {4} is
            // foreignKeyName. For example, OMContract, OMLocation, OMContractLocation, ContractID,
            // LocationID gives ON t0.ObjectID = intermediateTable.ContractID INNER JOIN OMLocation
            // t1 ON intermediateTable.LocationID = t1.ObjectID.
            string query = string.Format(
                "SELECT t1.* FROM {0} t0 INNER JOIN {1} intermediateTable ON t0.ObjectID = intermediateTable.{3} INNER JOIN {2} t1 ON intermediateTable.{4} = t1.ObjectID ",
                type.Name,
                intermediateTableName,
                foreignType.Name,
                keyName,
                foreignKeyName
            );
            if (keyObjectID != null)
            {
                query += " WHERE t0.ObjectID = ?";
            }
            // The argument array must match the number of ? marks: one value when the WHERE was
            // appended, none otherwise.
            return db.Query(db.GetMapping(foreignType), query, keyObjectID != null ? new object[] { keyObjectID } : new object[0]);
        }

        /// <summary>
        /// First throws when no non-deleted setting exists. No order is applied, so if there are
        /// several, which one comes back is not fixed.
        /// </summary>
        public OMFMSSetting GetFMSSetting()
        {
            return db.Table<OMFMSSetting>().First(x => x.IsDeleted == 0);
        }

        /// <summary>
        /// Get with a predicate throws when no row matches, unlike GetOneToOne, which returns null.
        /// </summary>
        public OMLocation GetLocationByID(Guid? id)
        {
            return db.Get<OMLocation>(i => i.ObjectID == id);
        }

        /// <summary>
        /// Returns non-deleted locations whose name or number contains the keyword. sqlite-net
        /// translates Contains into a LIKE with wildcards on both sides.
        /// </summary>
        public List<OMLocation> GetAllLocations(string keyword)
        {
            return db.Table<OMLocation>().Where(l => l.IsDeleted == 0 && (l.ObjectName.Contains(keyword) || l.ObjectNumber.Contains(keyword))).ToList();
        }

        public OMEquipment GetEquipmentByID(Guid? id)
        {
            return db.Get<OMEquipment>(i => i.ObjectID == id);
        }

        /// <summary>
        /// Returns all non-deleted equipment plus the row with includingID, even if that row is
        /// deleted. A null includingID matches no extra row.
        /// </summary>
        public List<OMEquipment> GetAllEquipments(Guid? includingID)
        {
            return db.Table<OMEquipment>().Where(e => e.IsDeleted == 0 || e.ObjectID == includingID).ToList();
        }

        /// <summary>
        /// Same keyword match as GetAllLocations, against equipment name or number.
        /// </summary>
        public List<OMEquipment> GetAllEquipments(string keyword)
        {
            return db.Table<OMEquipment>().Where(e => e.IsDeleted == 0 && (e.ObjectName.Contains(keyword) || e.ObjectNumber.Contains(keyword))).ToList();
        }

        /// <summary>
        /// Same rule as GetAllEquipments(Guid?): non-deleted types plus the includingID row.
        /// </summary>
        public List<OMEquipmentType> GetAllEquipmentTypes(Guid? includingID)
        {
            return db.Table<OMEquipmentType>().Where(et => et.IsDeleted == 0 || et.ObjectID == includingID).ToList();
        }
        
        /// <summary>
        /// Throws when no code has this id, as with the other Get-based lookups.
        /// </summary>
        public OMCode GetCodeByID(Guid? id)
        {
            return db.Get<OMCode>(i => i.ObjectID == id);
        }

        /// <summary>
        /// Top-level (ParentID null) codes of the CaseType code type, plus includingID.
        /// </summary>
        public List<OMCode> GetCaseTypes(Guid? includingID)
        {
            return GetCodeListByTypeAndParent(CodeType.CaseType, null, includingID);
        }

        public List<OMCode> GetCaseCategories(Guid? includingID)
        {
            return GetCodeListByTypeAndParent(CodeType.CaseCategory, null, includingID);
        }

        public List<OMCode> GetTypeOfWork(Guid? includingID)
        {
            return GetCodeListByTypeAndParent(CodeType.TypeOfWork, null, includingID);
        }

        /// <summary>
        /// Returns TypeOfWork codes that have at least one child code among the user's accessible
        /// type-of-service codes for objectTypeName. The result is empty when user is null or
        /// objectTypeName is empty. If GetAccessibleTypeOfServices returns null, children are not
        /// checked and every non-deleted TypeOfWork code qualifies.
        /// </summary>
        public List<OMCode> GetAccessibleTypeOfWorks(OMUser user, string objectTypeName, Guid? includingID)
        {
            List<OMCode> typeOfWorks = new List<OMCode>();
            if (user == null || string.IsNullOrEmpty(objectTypeName))
            {
                return typeOfWorks;
            }
            List<OMCode> accessibleTypeOfServices = user.GetAccessibleTypeOfServices(objectTypeName);
            List<string> includingTypeOfServices = new List<string>();
            if (accessibleTypeOfServices != null)
            {
                foreach (OMCode item in accessibleTypeOfServices)
                {
                    // Assumes each accessible code has an ObjectID, because .Value throws on null.
                    includingTypeOfServices.Add("'" + item.ObjectID.Value.ToString() + "'");
                }
            }
            // DISTINCT is needed because the LEFT JOIN to children gives one row per child. A
            // non-null but empty accessible list produces IN (), which matches nothing in SQLite,
            // so only the includingID row can come back. The includingID test sits outside the
            // parentheses, so that row bypasses the deleted and access checks.
            string query = "SELECT DISTINCT tow.* FROM OMCode tow LEFT JOIN OMCodeType ct ON ct.ObjectID = tow.CodeTypeID LEFT JOIN OMCode children ON children.ParentID = tow.ObjectID WHERE ( " +
                "tow.IsDeleted = 0 AND ct.ObjectName = 'TypeOfWork'" +
                (accessibleTypeOfServices != null ? " AND children.ObjectID IN (" + string.Join(",", includingTypeOfServices) + ")" : "") +
                " )" +
                (includingID.HasValue ? " OR (tow.ObjectID = '" + includingID.Value.ToString() + "')" : "");
            return db.Query<OMCode>(query);
        }

        /// <summary>
        /// TypeOfService codes under the given TypeOfWork, or top-level ones when typeOfWorkID is
        /// null.
        /// </summary>
        public List<OMCode> GetTypeOfServiceByTypeOfWork(Guid? typeOfWorkID, Guid? includingID)
        {
            return GetCodeListByTypeAndParent(CodeType.TypeOfService, typeOfWorkID, includingID);
        }

        /// <summary>
        /// Same access rule as GetAccessibleTypeOfWorks, but here the type-of-service codes
        /// themselves are filtered. Candidates are also limited to children of typeOfWorkID, or to
        /// parentless codes when it is null.
        /// </summary>
        public List<OMCode> GetAccessibleTypeOfServices(OMUser user, string objectTypeName, Guid? includingID, Guid? typeOfWorkID)
        {
            List<OMCode> typeOfServices = new List<OMCode>();
            if (user == null || string.IsNullOrEmpty(objectTypeName))
            {
                return typeOfServices;
            }
            List<OMCode> accessibleTypeOfServices = user.GetAccessibleTypeOfServices(objectTypeName);
            List<string> includingTypeOfServices = new List<string>();
            if (accessibleTypeOfServices != null)
            {
                foreach (OMCode item in accessibleTypeOfServices)
                {
                    includingTypeOfServices.Add("'" + item.ObjectID.Value.ToString() + "'");
                }
            }
            // Example: with work W, accessible ids S1 and S2, and includingID I, the WHERE reads
            // (tos.IsDeleted = 0 AND ct.ObjectName = 'TypeOfService' AND tos.ParentID = 'W' AND
            // tos.ObjectID IN ('S1','S2')) OR (tos.ObjectID = 'I').
            string query = "SELECT DISTINCT tos.* FROM OMCode tos LEFT JOIN OMCodeType ct ON ct.ObjectID = tos.CodeTypeID WHERE ( " +
                "tos.IsDeleted = 0 AND ct.ObjectName = 'TypeOfService'" +
                (typeOfWorkID.HasValue ? " AND tos.ParentID = '" + typeOfWorkID.Value.ToString() + "'" : " AND tos.ParentID is null") +
                (accessibleTypeOfServices != null ? " AND tos.ObjectID IN (" + string.Join(",", includingTypeOfServices) + ")" : "") +
                " )" +
                (includingID.HasValue ? " OR (tos.ObjectID = '" + includingID.Value.ToString() + "')" : "");
            return db.Query<OMCode>(query);
        }

        public List<OMCode> GetTypeOfProblemByTypeOfService(Guid? typeOfServiceID, Guid? includingID)
        {
            return GetCodeListByTypeAndParent(CodeType.TypeOfProblem, typeOfServiceID, includingID);
        }
        /// <summary>
        /// Unlike the wrappers above, this passes the code type name as a literal string rather
        /// than a CodeType member.
        /// </summary>
        public List<OMCode> GetCauseOfProblemByTypeOfProblem(Guid? typeOfProblemID, Guid? includingID)
        {
            return GetCodeListByTypeAndParent("CauseOfProblem", typeOfProblemID, includingID);
        }
        public List<OMCode> GetResolution(Guid? causeOfProblemID, Guid? includingID)
        {
            return GetCodeListByTypeAndParent("Resolution", causeOfProblemID, includingID);
        }
        /// <summary>
        /// Shared query for one level of the code hierarchy, identified by the OMCodeType name. No
        /// ORDER BY is applied.
        /// </summary>
        private List<OMCode> GetCodeListByTypeAndParent(string codeType, Guid? parentID, Guid? includingID)
        {
            string query = string.Format(
                "select c.* from OMCode c left join OMCodeType ct on c.CodeTypeID = ct.ObjectID where {0}( ct.ObjectName = '{1}'{2}) AND c.IsDeleted = 0",
                includingID.HasValue ? string.Format("c.ObjectID = '{0}' OR ", includingID.Value.ToString()) : "",
                codeType,
                parentID.HasValue ? string.Format(" AND c.ParentID = '{0}'", parentID.GetValueOrDefault().ToString()) : " AND c.ParentID is null");

            return db.Query<OMCode>(query);
        }

        // Checklist
        public List<OMChecklist> GetChecklists(string objectType)
        {
            // A null objectType is bound as an empty string. That string matches rows whose
            // ObjectTypeName is empty, whereas = NULL would match none.
            string query = "select * from OMChecklist where ObjectTypeName = ?";
            return db.Query<OMChecklist>(query, objectType ?? string.Empty);
        }

        // Sync Backup
        public List<SyncRecord> GetSyncRecords()
        {
            // Oldest first, ordered by CreatedDateTime.
            return db.Table<SyncRecord>().OrderBy(sr => sr.CreatedDateTime).ToList();
        }

        public int GetNonSuccessfulSyncRecordsCount()
        {
            // Counts rows in any status other than Successful.
            return db.Table<SyncRecord>().Count(x => x.Status != SyncRecordStatus.Successful);
        }

        public void DeleteSyncRecordByID(Guid? objectID)
        {
            // Removes the row with this id; nothing happens when no row matches.
            db.Table<SyncRecord>().Delete(sr => sr.ObjectID == objectID);
        }

        public void DeleteSyncRecords()
        {
            // A predicate that is always true removes every sync record.
            db.Table<SyncRecord>().Delete(x => true);
        }

        public void SaveSyncRecord(SyncRecord record)
        {
            // InsertOrReplace overwrites a row with the same primary key, so saving the same
            // record again updates it instead of adding a row.
            db.InsertOrReplace(record);
        }

        // Accessibility

        public List<OMLocation> GetAccessibleLocations(OMUser user,
            string objectTypeName,
            Guid? fromLocationID,
            bool directChildOnly,
            bool nextLevelDirectChildOnly,
            List<string> excludingLocationType,
            List<string> includingLocationType)
        {
            string query = string.Format(
@";WITH UserAccessibleLocations as (
	                SELECT DISTINCT loc.*
	                FROM [OMLocation] loc
	                INNER JOIN (
		                SELECT DISTINCT l.*
		                FROM [OMPosition] p
		                LEFT JOIN [OMRole] r ON p.RoleID = r.ObjectID
		                LEFT JOIN [OMRoleFunction] rf ON rf.RoleID = r.ObjectID
		                LEFT JOIN [OMFunction] f ON rf.FunctionID = f.ObjectID
		                LEFT JOIN [OMPositionLocation] pl ON pl.PositionID = p.ObjectID 
		                LEFT JOIN [OMLocation] l ON pl.LocationID = l.ObjectID
		                WHERE p.IsDeleted = 0 AND r.IsDeleted = 0 AND rf.IsDeleted = 0 AND f.IsDeleted = 0 AND l.IsDeleted = 0
		                AND p.ObjectID IN ({0})
		                AND f.ObjectTypeName = ?
	                ) positionAccessibleLocations on loc.HierarchyPath LIKE (positionAccessibleLocations.HierarchyPath || '%')
	                WHERE loc.IsDeleted = 0
                    AND (loc.EffectiveStartDate IS NULL OR loc.EffectiveStartDate <= ?)
                    AND (loc.EffectiveEndDate IS NULL OR loc.EffectiveEndDate > ?)
                )
                SELECT l.*, 
                CASE
                    WHEN EXISTS(
                        SELECT ll.ObjectID
		                FROM UserAccessibleLocations ll
		                WHERE ({1})
		                AND ll.ObjectID != l.ObjectID
                    ) THEN 1
                    ELSE 0
                END AS HasChild
                FROM UserAccessibleLocations l
                LEFT JOIN [OMLocationType] lt on lt.ObjectID = l.LocationTypeID
                WHERE ({2})
                AND ({3})
                AND ({4})
                ORDER BY l.ObjectName ASC",
                user == null ? null : string.Join(",", user.Positions?.Select(x => "'" + (x.ObjectID.HasValue ? x.ObjectID.Value.ToString() : "") + "'") ?? new List<string>()),
                nextLevelDirectChildOnly ? "ll.ParentID = l.ObjectID" : "ll.HierarchyPath LIKE l.HierarchyPath || '%'",
                fromLocationID == null ? "l.ParentID = (SELECT l1.ObjectID FROM [OMLocation] l1 WHERE l1.ParentID IS NULL OR l.ParentID = ?)" : (directChildOnly ? "l.ParentID = ?" : "l.HierarchyPath LIKE ((SELECT l1.HierarchyPath FROM [OMLocation] l1 WHERE l1.ObjectID = ?) || '%')"),
                excludingLocationType.Count > 0 ? "lt.InternalCode IS NULL OR lt.InternalCode NOT IN (" + string.Join(",", excludingLocationType.Select(x => "'" + x.Replace("'", "''") + "'")) + ")" : "1=1",
                includingLocationType.Count > 0 ? "lt.InternalCode IS NULL OR lt.InternalCode IN (" + string.Join(",", includingLocationType.Select(x => "'" + x.Replace("'", "''") + "'")) + ")" : "1=1");
            // Arguments fill the ? marks in text order: function type, start-date bound (now),
            // end-date bound (one day before now), then fromLocationID for the {2} condition.
            return db.Query<OMLocation>(query, objectTypeName, DateTime.Now, DateTime.Now.AddDays(-1), fromLocationID);

        }

        public List<OMLocation> GetAccessibleLocations(OMUser user,
            string objectTypeName,
            string keyword,
            List<string> excludingLocationType,
            List<string> includingLocationType)
        {
            // A null or empty keyword becomes empty, so the pattern '%' || '' || '%' matches every
            // non-null ObjectName.
            if (string.IsNullOrEmpty(keyword))
            {
                keyword = string.Empty;
            }
            // Same accessible-location CTE as the hierarchy overload. Here HasChild always means a
            // direct child, and the only extra filters are the name match and the two
            // location-type lists.
            string query = string.Format(
@";WITH UserAccessibleLocations as (
	                SELECT DISTINCT loc.*
	                FROM [OMLocation] loc
	                INNER JOIN (
		                SELECT DISTINCT l.*
		                FROM [OMPosition] p
		                LEFT JOIN [OMRole] r ON p.RoleID = r.ObjectID
		                LEFT JOIN [OMRoleFunction] rf ON rf.RoleID = r.ObjectID
		                LEFT JOIN [OMFunction] f ON rf.FunctionID = f.ObjectID
		                LEFT JOIN [OMPositionLocation] pl ON pl.PositionID = p.ObjectID 
		                LEFT JOIN [OMLocation] l ON pl.LocationID = l.ObjectID
		                WHERE p.IsDeleted = 0 AND r.IsDeleted = 0 AND rf.IsDeleted = 0 AND f.IsDeleted = 0 AND l.IsDeleted = 0
		                AND p.ObjectID IN ({0})
		                AND f.ObjectTypeName = ?
	                ) positionAccessibleLocations on loc.HierarchyPath LIKE (positionAccessibleLocations.HierarchyPath || '%')
	                WHERE loc.IsDeleted = 0
                    AND (loc.EffectiveStartDate IS NULL OR loc.EffectiveStartDate <= ?)
                    AND (loc.EffectiveEndDate IS NULL OR loc.EffectiveEndDate > ?)
                )
                SELECT l.*, 
                CASE
                    WHEN EXISTS(
                        SELECT ll.ObjectID
		                FROM UserAccessibleLocations ll
		                WHERE ll.ParentID = l.ObjectID
		                AND ll.ObjectID != l.ObjectID
                    ) THEN 1
                    ELSE 0
                END AS HasChild
                FROM UserAccessibleLocations l
                LEFT JOIN [OMLocationType] lt on lt.ObjectID = l.LocationTypeID
                WHERE ({1})
                AND ({2})
                AND ({3})
                ORDER BY l.ObjectName ASC",
                user == null ? null : string.Join(",", user.Positions?.Select(x => "'" + (x.ObjectID.HasValue ? x.ObjectID.Value.ToString() : "") + "'") ?? new List<string>()),
                "l.ObjectName LIKE '%' || ? || '%'",
                excludingLocationType.Count > 0 ? "lt.InternalCode IS NULL OR lt.InternalCode NOT IN (" + string.Join(",", excludingLocationType.Select(x => "'" + x.Replace("'", "''") + "'")) + ")" : "1=1",
                includingLocationType.Count > 0 ? "lt.InternalCode IS NULL OR lt.InternalCode IN (" + string.Join(",", includingLocationType.Select(x => "'" + x.Replace("'", "''") + "'")) + ")" : "1=1");
            // The keyword is the fourth argument because its ? follows the three CTE parameters.
            return db.Query<OMLocation>(query, objectTypeName, DateTime.Now, DateTime.Now.AddDays(-1), keyword);
        }

        /// <summary>
        /// Nearby search: keeps accessible locations whose latitude and longitude each differ from
        /// the given point by less than radius after multiplying the difference by 111320, which
        /// forms a box rather than a circle. For example, with radius 500, a latitude difference of
        /// 0.004 gives 445.28 and passes, while 0.005 gives 556.6 and fails. Results are sorted by
        /// the sum of absolute degree differences, then by name, and cut to limit rows. Locations
        /// without coordinates are excluded.
        /// </summary>
        public List<OMLocation> GetAccessibleLocations(OMUser user,
            string objectTypeName,
            List<string> excludingLocationType,
            List<string> includingLocationType,
            decimal latitude, decimal longitude, int radius, int limit)
        {
            string query = string.Format(
@";WITH UserAccessibleLocations as (
	                SELECT DISTINCT loc.*
	                FROM [OMLocation] loc
	                INNER JOIN (
		                SELECT DISTINCT l.*
		                FROM [OMPosition] p
		                LEFT JOIN [OMRole] r ON p.RoleID = r.ObjectID
		                LEFT JOIN [OMRoleFunction] rf ON rf.RoleID = r.ObjectID
		                LEFT JOIN [OMFunction] f ON rf.FunctionID = f.ObjectID
		                LEFT JOIN [OMPositionLocation] pl ON pl.PositionID = p.ObjectID 
		                LEFT JOIN [OMLocation] l ON pl.LocationID = l.ObjectID
		                WHERE p.IsDeleted = 0 AND r.IsDeleted = 0 AND rf.IsDeleted = 0 AND f.IsDeleted = 0 AND l.IsDeleted = 0
		                AND p.ObjectID IN ({0})
		                AND f.ObjectTypeName = ?
	                ) positionAccessibleLocations on loc.HierarchyPath LIKE (positionAccessibleLocations.HierarchyPath || '%')
	                WHERE loc.IsDeleted = 0
                    AND (loc.EffectiveStartDate IS NULL OR loc.EffectiveStartDate <= ?)
                    AND (loc.EffectiveEndDate IS NULL OR loc.EffectiveEndDate > ?)
                )
                SELECT l.*, 
                CASE
                    WHEN EXISTS(
                        SELECT ll.ObjectID
		                FROM UserAccessibleLocations ll
		                WHERE ll.ParentID = l.ObjectID
		                AND ll.ObjectID != l.ObjectID
                    ) THEN 1
                    ELSE 0
                END AS HasChild
                FROM UserAccessibleLocations l
                LEFT JOIN [OMLocationType] lt on lt.ObjectID = l.LocationTypeID
                WHERE ({1})
                AND ({2})
                AND ({3})
                AND ({4})
                ORDER BY (ABS(l.Latitude - ?) + ABS(l.Longitude - ?)) ASC, l.ObjectName ASC
                LIMIT ?",
                user == null ? null : string.Join(",", user.Positions?.Select(x => "'" + (x.ObjectID.HasValue ? x.ObjectID.Value.ToString() : "") + "'") ?? new List<string>()),
                excludingLocationType.Count > 0 ? "lt.InternalCode IS NULL OR lt.InternalCode NOT IN (" + string.Join(",", excludingLocationType.Select(x => "'" + x.Replace("'", "''") + "'")) + ")" : "1=1",
                includingLocationType.Count > 0 ? "lt.InternalCode IS NULL OR lt.InternalCode IN (" + string.Join(",", includingLocationType.Select(x => "'" + x.Replace("'", "''") + "'")) + ")" : "1=1",
                "l.Latitude IS NOT NULL AND ABS(l.Latitude - ?) * 111320 < ?",
                "l.Longitude IS NOT NULL AND ABS(l.Longitude - ?) * 111320 < ?");
            // Binding order follows the text: objectTypeName, now, now minus one day, latitude and
            // radius for {3}, longitude and radius for {4}, latitude and longitude for ORDER BY,
            // then limit.
            return db.Query<OMLocation>(query, objectTypeName, DateTime.Now, DateTime.Now.AddDays(-1), latitude, radius, longitude, radius, latitude, longitude, limit);
        }

        // Equipment Browse

        public List<HierarchicalObject> GetEquipmentByLevel(Guid? parentID, bool selectLogical, bool selectPhysical, string objectTypeName, Guid? locationID)
        {
            // Returns one level of the equipment tree reachable from AppSession.User's positions
            // (not a parameter) for functions of objectTypeName: children of parentID, or roots
            // when it is null. The location filter applies only when both parentID and locationID
            // are given. Children comes from a LEFT JOIN that counts OMEquipment rows by ParentID,
            // so a node with no children gets null.
            List<HierarchicalObject> results = new List<HierarchicalObject>();
            string query =
                "SELECT \r\n\t                            Main.ObjectID AS ObjectID,\r\n\t                            Main.ObjectName AS DisplayName,\r\n\t                            Main.FullPath AS [Path],\r\n\t                            Main.ParentID AS ParentID,\r\n\t                            Main.IsPhysicalEquipment AS IsPhysical,\r\n\t                            HasChild.Children AS Children\r\n                            FROM \r\n                            (\r\n\t                            SELECT DISTINCT eqp.*\r\n\t                            FROM OMEquipment eqp\r\n\t                            INNER JOIN\r\n\t\t                            (SELECT DISTINCT e.*\r\n\t\t                            FROM [OMPosition] p\r\n\t\t                            LEFT JOIN [OMRole] r ON p.RoleID = r.ObjectID\r\n\t\t                            LEFT JOIN [OMRoleFunction] rf ON rf.RoleID = r.ObjectID\r\n\t\t                            LEFT JOIN [OMFunction] f ON rf.FunctionID = f.ObjectID\r\n\t\t                            LEFT JOIN [OMPositionEquipment] pe ON pe.PositionID = p.ObjectID \r\n\t\t                            LEFT JOIN [OMEquipment] e ON pe.EquipmentID = e.ObjectID\r\n\t\t                            WHERE p.ObjectID IN ({0})\r\n\t\t                            AND r.IsDeleted = 0\r\n\t\t                            AND rf.IsDeleted = 0\r\n\t\t                            AND f.IsDeleted = 0\r\n\t\t                            AND f.ObjectTypeName = ?\r\n\t\t                            AND e.IsDeleted = 0\r\n\t\t                            AND p.IsDeleted = 0) parent\r\n\t                            ON eqp.HierarchyPath LIKE (parent.HierarchyPath || '%')\r\n                                WHERE {1}\r\n                                AND {2}\r\n                                ORDER BY eqp.FullPath\r\n                            ) Main\r\n                            LEFT JOIN\r\n                            (\r\n\t                            SELECT eqp.ObjectID, COUNT(eqp.ObjectID) AS Children FROM OMEquipment eqp\r\n\t                            INNER JOIN OMEquipment child ON eqp.ObjectID = child.ParentID\r\n\t                            GROUP BY eqp.ObjectID\r\n                            ) HasChild\r\n                            ON Main.ObjectID = HasChild.ObjectID";

            string firstCondition = parentID.HasValue ? "eqp.ParentID = ?" : "eqp.parentID IS NULL";
            string secondCondition = parentID.HasValue && locationID.HasValue ? "eqp.LocationID = ?" : "1=1";

            // With no session user or no positions, the list is empty and IN () returns no rows.
            // The trailing arguments fill the ? marks in order: objectTypeName, then parentID and
            // locationID where their conditions use them.
            results = db.Query<HierarchicalObject>(
                string.Format(query, string.Join(",", AppSession.User?.Positions?.Select(x => "'" + (x.ObjectID.HasValue ? x.ObjectID.Value.ToString() : "") + "'") ?? new List<string>()), firstCondition, secondCondition),
                objectTypeName, parentID, locationID);

            foreach (var item in results)
            {
                // A null count (no children) and a count of 0 both give HasChild false.
                item.HasChild = item.Children.HasValue && item.Children.GetValueOrDefault() > 0;
                // IsPhysical 1 counts as physical; any other value, including null, counts as
                // logical. For example, IsPhysical null with selectLogical false is not
                // selectable.
                item.IsSelectable = (item.IsPhysical.GetValueOrDefault() == 1 && selectPhysical) || (item.IsPhysical.GetValueOrDefault() != 1 && selectLogical);
            }
            return results;
        }

        public List<HierarchicalObject> GetEquipmentByKeywordFromCurrentLevel(string keyword, Guid? currentID, string objectTypeName, Guid? locationID)
        {
            List<HierarchicalObject> results = new List<HierarchicalObject>();

            // Three recursive CTEs: the subtree under currentID (all non-deleted equipment when it
            // is null), the subtrees under equipment assigned to the positions, and the subtrees
            // under locations assigned to the positions. A result must be physical, lie in both
            // equipment trees, have a FullPath containing the keyword, and sit at locationID, or,
            // without one, at no location or an accessible one. UNION ALL may repeat ids, but they
            // are only used in IN checks.
            string query =
@"WITH recursive equipment_tree(objectid) AS(
SELECT eq.objectid FROM OMEquipment eq WHERE eq.IsDeleted = 0 " + (currentID.HasValue ? "AND eq.ObjectID = '" + currentID.Value.ToString() + "'" : "") + @"UNION ALL
SELECT eqchild.objectid FROM OMEquipment eqchild INNER JOIN equipment_tree ON eqchild.parentid = equipment_tree.objectid WHERE eqchild.IsDeleted = 0
)
, accessibleEquipment_tree(objectid) AS(
SELECT DISTINCT E.ObjectID FROM OMPositionEquipment PE INNER JOIN OMEquipment E ON E.ObjectID = PE.EquipmentID WHERE E.IsDeleted = 0 AND PE.PositionID IN ({0})
UNION ALL
SELECT eqchild1.objectid FROM OMEquipment eqchild1 INNER JOIN accessibleEquipment_tree ON eqchild1.parentid = accessibleEquipment_tree.objectid WHERE eqchild1.IsDeleted = 0
)
, accessibleLocation_tree(objectid) AS(
SELECT DISTINCT L.ObjectID FROM OMPositionLocation PL INNER JOIN OMLocation L ON L.ObjectID = PL.LocationID WHERE L.IsDeleted = 0 AND PL.PositionID IN ({0})
UNION ALL
SELECT locchild1.objectid FROM OMLocation locchild1 INNER JOIN accessibleLocation_tree ON locchild1.parentid = accessibleLocation_tree.objectid WHERE locchild1.IsDeleted = 0)
SELECT t0.* FROM OMEquipment t0 LEFT JOIN OMLocation t1 ON t0.LocationID = t1.ObjectID 
WHERE t0.IsDeleted = 0 AND (t0.LocationID is null OR t1.IsDeleted = 0)
AND t0.ObjectID IN (Select ObjectID FROM equipment_tree et)
AND t0.ObjectID IN (SELECT ObjectID FROM accessibleEquipment_tree aet) 
AND t0.IsPhysicalEquipment = 1
AND t0.FullPath like '%' || ? || '%' " + (locationID.HasValue ? string.Format(" AND t0.LocationID = '{0}' ", locationID.Value.ToString()) : "AND (t0.LocationID is null OR t0.LocationID IN (SELECT ObjectID FROM accessibleLocation_tree alt)) ") +
"ORDER BY t0.FullPath";

            // A null session user leaves {0} empty, so both accessible trees start from IN () and
            // the query returns nothing.
            string positionIDs = AppSession.User == null ? null : string.Join(",", AppSession.User?.Positions?.Select(x => "'" + (x.ObjectID.HasValue ? x.ObjectID.Value.ToString() : "") + "'") ?? new List<string>());

            string sql = string.Format(query, positionIDs);

            // A null keyword is bound as empty, so every non-null FullPath matches.
            foreach (var item in db.Query<OMEquipment>(sql, keyword ?? string.Empty))
            {
                HierarchicalObject hierarchicalObject = new HierarchicalObject();
                hierarchicalObject.DisplayName = item.FullPath;
                // Selectable only for physical equipment whose StatusCode is not matched by In
                // against WrittenOff or Inactive.
                hierarchicalObject.IsSelectable = (item.IsPhysicalEquipment.GetValueOrDefault() == 1 && !item.StatusCode.In(new string[] { EquipmentStatusCode.WrittenOff, EquipmentStatusCode.Inactive }));
                // Search hits are always returned as leaves, with FullPath used for both
                // DisplayName and Path.
                hierarchicalObject.HasChild = false;
                hierarchicalObject.ObjectID = item.ObjectID;
                hierarchicalObject.ParentID = item.ParentID;
                hierarchicalObject.Path = item.FullPath;
                if (locationID.HasValue)
                {
                    // Rows whose LocationID differs from the requested one are skipped before
                    // being added.
                    if (item.LocationID != locationID)
                    {
                        continue;
                    }
                }
                results.Add(hierarchicalObject);
            }
            return results;
        }

        /// <summary>
        /// For Vendor
        /// </summary>

        public List<OMVendor> GetVendors(Guid? includingID)
        {
            // Non-deleted vendors plus the includingID row, even if that row is deleted.
            return db.Table<OMVendor>().Where(v => v.IsDeleted == 0 || v.ObjectID == includingID).ToList();
        }

        /// <summary>
        /// For Workplan
        /// </summary>

        public List<OMContract> GetActiveContracts(OMLocation location, OMCode typeOfService, DateTime date)
        {
            // Without a location or a type of service there is nothing to match, so an empty list
            // is returned.
            if (location == null || typeOfService == null)
            {
                return new List<OMContract>();
            }

            // A contract matches when one of its linked locations has a HierarchyPath that is a
            // prefix of the given location's path (the same location or an ancestor) and it is
            // linked to the type of service. Its start and end dates must also include date on
            // both ends, and its CurrentActivityName must equal the bound value. DISTINCT removes
            // the repeats caused by several link rows.
            string query =
                "SELECT DISTINCT c.* FROM [OMContract] c LEFT JOIN [OMContractTypeOfService] ctos on ctos.ContractID = c.ObjectID LEFT JOIN [OMCode] tos on tos.ObjectID = ctos.TypeOfServiceID LEFT JOIN [OMContractLocation] cl on cl.ContractID = c.ObjectID LEFT JOIN [OMLocation] l on l.ObjectID = cl.LocationID " +
                "WHERE c.IsDeleted = 0 AND ? LIKE l.HierarchyPath || '%' AND tos.ObjectID = ? AND c.ContractStartDate <= ? AND c.ContractEndDate >= ? AND c.CurrentActivityName = ?";
            // Arguments in ? order: the location path, the type-of-service id, date twice, then
            // the activity name.
            return db.Query<OMContract>(query, location.HierarchyPath, typeOfService.ObjectID, date, date, "InProgress");
        }

        /// <summary>
        /// For GL Account
        /// </summary>
        public List<OMGLAccount> GetGLAccounts(List<Guid> businessEntityIDs, List<Guid> costCentreIDs, List<Guid> naturalAccountIDs, List<Guid> activityIDs, DateTime documentDate, Guid? includingGLAccountId)
        {
            // Each segment list that is non-null and non-empty becomes an IN filter on the
            // matching SegmentValue column. A null or empty list leaves that segment unrestricted.
            // For example, businessEntityIDs {A} and all other lists empty adds only AND
            // gl.SegmentValue1ID IN ('A').
            List<string> gl1List = new List<string>();
            List<string> gl2List = new List<string>();
            List<string> gl3List = new List<string>();
            List<string> gl4List = new List<string>();

            if (businessEntityIDs != null && businessEntityIDs.Count > 0)
            {
                foreach (Guid item in businessEntityIDs)
                {
                    gl1List.Add("'" + item.ToString() + "'");
                }
            }

            if (costCentreIDs != null && costCentreIDs.Count > 0)
            {
                foreach (Guid item in costCentreIDs)
                {
                    gl2List.Add("'" + item.ToString() + "'");
                }
            }

            if (naturalAccountIDs != null && naturalAccountIDs.Count > 0)
            {
                foreach (Guid item in naturalAccountIDs)
                {
                    gl3List.Add("'" + item.ToString() + "'");
                }
            }

            if (activityIDs != null && activityIDs.Count > 0)
            {
                foreach (Guid item in activityIDs)
                {
                    gl4List.Add("'" + item.ToString() + "'");
                }
            }

            // The closing parenthesis ends the whole filter before the OR, so includingGLAccountId
            // is returned regardless of deletion, dates or segments.
            string query =
                "SELECT DISTINCT gl.* FROM [OMGLAccount] gl WHERE ( gl.IsDeleted = 0 " +
                "AND (gl.EffectiveStartDate IS NULL OR gl.EffectiveStartDate <= ?) " +
                "AND (gl.EffectiveEndDate IS NULL OR gl.EffectiveEndDate > ?)" +
                (gl1List.Count > 0 ? " AND gl.SegmentValue1ID IN (" + string.Join(",", gl1List) + ")" : "") +
                (gl2List.Count > 0 ? " AND gl.SegmentValue2ID IN (" + string.Join(",", gl2List) + ")" : "") +
                (gl3List.Count > 0 ? " AND gl.SegmentValue3ID IN (" + string.Join(",", gl3List) + ")" : "") +
                (gl4List.Count > 0 ? " AND gl.SegmentValue4ID IN (" + string.Join(",", gl4List) + ")" : "") +
                ")" +
                (!includingGLAccountId.HasValue ? "" : " OR gl.ObjectID = '" + includingGLAccountId.ToString() + "'");
            // documentDate bounds EffectiveStartDate, and documentDate minus one day is compared
            // with EffectiveEndDate.
            return db.Query<OMGLAccount>(query, documentDate, documentDate.AddDays(-1));
        }
    }
}
