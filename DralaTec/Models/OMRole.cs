/*
 * Role with a code and name whose RoleFunctions, loaded lazily by LoadOneToMany on RoleID, hold
 * the per-function permissions OMUser checks.
 */
using DralaTec.Common;
using Newtonsoft.Json;
using SQLite;

namespace DralaTec.Models
{
    public class OMRole : OMPersistentObject
    {
        #region Fields
        private LazyList<OMRoleFunction> roleFunctions;
        #endregion
        #region Properties
        public string RoleCode { get; set; }
        public string RoleName { get; set; }
        [JsonIgnore, Ignore] public LazyList<OMRoleFunction> RoleFunctions { get { return LoadOneToMany("RoleID", ref roleFunctions); } }
        #endregion
    }
}
