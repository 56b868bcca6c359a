/*
 * One scored response option in a response set, ordered by DisplayOrder.
 */
using System;

namespace DralaTec.Models
{
    public class OMChecklistResponse : OMPersistentObject
    {
        public Guid? ChecklistResponseSetID { get; set; }
        public decimal? ScoreNumerator { get; set; }
        public int? DisplayOrder { get; set; }
    }
}
