/*
 * Grants a role permissions on one function. OMUser.HasAccess reads the four nullable integer
 * Allow fields and treats only the value 1 as granted. Function loads lazily from FunctionID.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace DralaTec.Models
{
    public class OMRoleFunction : OMPersistentObject
    {
        #region Fields
        [JsonIgnore] private OMFunction function;
        #endregion
        #region Properties
        public Nullable<Guid> RoleID { get; set; }
        public Nullable<Guid> FunctionID { get; set; }
        public Nullable<int> AllowCreate { get; set; }
        public Nullable<int> AllowEditAll { get; set; }
        public Nullable<int> AllowViewAll { get; set; }
        public Nullable<int> AllowDeleteAll { get; set; }

        [JsonIgnore, Ignore] public OMFunction Function { get { return LoadOneToOne(FunctionID, ref function); } }
        #endregion
    }
}
