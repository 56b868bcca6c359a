/*
 * Links an approval level to a user by ID; the loaded OMUser is left out of JSON.
 */
using Newtonsoft.Json;
using System;

namespace DralaTec.Models
{
    public class OMCustomApprovalHierarchyLevelUser : OMPersistentObject
    {
        public Guid? AssignedUserID { get; set; }
        [JsonIgnore]
        public OMUser AssignedUser { get; set; }
    }
}
