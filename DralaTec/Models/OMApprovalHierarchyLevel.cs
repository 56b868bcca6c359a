/*
 * One tier of an approval hierarchy: level, limit, required approval count and the users allowed
 * to approve.
 */
using System.Collections.Generic;

namespace DralaTec.Models
{
    public class OMApprovalHierarchyLevel : OMPersistentObject
    {
        public int? ApprovalLevel { get; set; }
        public decimal? ApprovalLimit { get; set; }
        public int? NumberOfApprovalsRequired { get; set; }
        public List<OMUser> UserListForThisApprovalLevel { get; set; }
    }
}
