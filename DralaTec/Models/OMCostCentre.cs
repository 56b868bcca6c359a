/*
 * A cost centre with a type, running-number, segment and balance-sheet codes, effective dates and
 * a hierarchy path.
 */
using System;

namespace DralaTec.Models
{
    public class OMCostCentre : OMPersistentObject
    {
        public int? Type { get; set; }
        public string RunningNumberCode { get; set; }
        public string SegmentTypeCode { get; set; }
        public string BalanceSheetTypeCode { get; set; }

        public DateTime? EffectiveStartDate { get; set; }
        public DateTime? EffectiveEndDate { get; set; }
        public string HierarchyPath { get; set; }
    }
}
