/*
 * Adds approval and rejection records (user name and time) plus the submitter's ID to the workflow
 * base object.
 */
using System;

namespace DralaTec.Models
{
    public class OMApprovalPersistentObject : OMWorkflowPersistentObject
    {
        public string ApprovedUser { get; set; }
        public DateTime? ApprovedDateTime { get; set; }
        public string RejectedUser { get; set; }
        public DateTime? RejectedDateTime { get; set; }
        public Guid? SubmittorID { get; set; }
    }
}
