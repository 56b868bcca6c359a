/*
 * Models one approval level customized with a list of assigned users. It is tied to an approval
 * hierarchy level that sets how many approvals are required. Replacing the user list also raises a
 * change for UserNames, which is derived from that list. Two checks support validation: one looks
 * across several levels for users assigned more than once, and one checks that a level has at
 * least as many users as required approvals. Both rely on AssignedUser being filled in, because it
 * is left out of JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System;

namespace DralaTec.Models
{
    public class OMCustomApprovalHierarchyLevel : OMPersistentObject
    {
        public Guid? ApprovalHierarchyLevelID { get; set; }
        public OMApprovalHierarchyLevel ApprovalHierarchyLevel { get; set; }
        [JsonIgnore]
        List<OMCustomApprovalHierarchyLevelUser> customApprovalHierarchyLevelUsers;
        public List<OMCustomApprovalHierarchyLevelUser> CustomApprovalHierarchyLevelUsers
        {
            get
            {
                return customApprovalHierarchyLevelUsers;
            }
            set
            {
                // UserNames is computed, so a change is raised for it only when SetProperty
                // reports that the list reference actually changed.
                if (SetProperty(ref customApprovalHierarchyLevelUsers, value))
                {
                    NotifyPropertyChanged("UserNames");
                }
            }
        }

        /// <summary>
        /// levels must not be null, and every assigned user's ObjectID must have a value. Users
        /// without an AssignedUser are skipped, and repeats within a single level count as well.
        /// Each repeat after the first is listed, so X in three levels yields "X, X". No repeats
        /// yields an empty string.
        /// </summary>
        public static string ValidateDuplicateCustomApprovalHierarchyLevelUser(List<OMCustomApprovalHierarchyLevel> levels)
        {
            HashSet<Guid> existingAssignedUsers = new HashSet<Guid>();
            List<string> duplicateUsers = new List<string>();

            foreach (OMCustomApprovalHierarchyLevel level in levels)
            {
                if (level.CustomApprovalHierarchyLevelUsers != null)
                {
                    foreach (OMCustomApprovalHierarchyLevelUser user in level.CustomApprovalHierarchyLevelUsers)
                    {
                        if (user.AssignedUser != null)
                        {
                            if (existingAssignedUsers.Contains(user.AssignedUser.ObjectID.Value))
                            {
                                duplicateUsers.Add(user.AssignedUser.ObjectName);
                            }
                            else
                            {
                                existingAssignedUsers.Add(user.AssignedUser.ObjectID.Value);
                            }
                        }
                    }
                }
            }

            return string.Join(", ", duplicateUsers);
        }

        public string UserNames
        {
            get
            {
                // Skips users without an AssignedUser or with an empty name. An empty or null list
                // gives an empty string.
                List<string> names = new List<string>();

                if (CustomApprovalHierarchyLevelUsers != null)
                {
                    foreach (OMCustomApprovalHierarchyLevelUser user in CustomApprovalHierarchyLevelUsers)
                    {
                        if (user.AssignedUser != null && !string.IsNullOrEmpty(user.AssignedUser.ObjectName))
                        {
                            names.Add(user.AssignedUser.ObjectName);
                        }
                    }
                }

                return string.Join(", ", names);
            }
        }

        public bool ValidateHasSufficientUsers()
        {
            if (this.ApprovalHierarchyLevel != null)
            {
                int? numberOfApprovalsRequired = this.ApprovalHierarchyLevel.NumberOfApprovalsRequired;
                int numberOfUsersAssigned = this.CustomApprovalHierarchyLevelUsers?.Count ?? 0;

                // Returns false when the required count is null. For example, 2 required with 1
                // user gives false, and 2 required with 3 users gives true. A null user list
                // counts as 0.
                return numberOfApprovalsRequired <= numberOfUsersAssigned && numberOfApprovalsRequired.HasValue;
            }

            return false;
        }
    }
}
