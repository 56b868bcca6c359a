/*
 * An approval process: a description plus the hierarchy levels that make it up.
 */
using System.Collections.Generic;

namespace DralaTec.Models
{
    public class OMApprovalProcess : OMPersistentObject
    {
        public string Description { get; set; }
        public List<OMApprovalHierarchyLevel> ApprovalHierarchyLevels { get; set; }
    }
}
