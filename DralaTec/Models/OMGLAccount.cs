/*
 * Models a general ledger account with effective dates, eight segment value IDs, posting and
 * fund-checking indicators stored as nullable ints, and amounts. The static GetGLAccounts passes
 * its filter lists, document date and optional account ID unchanged to OfflineService, which
 * performs the lookup.
 */
using DralaTec.Common;
using System;
using System.Collections.Generic;

namespace DralaTec.Models
{
    public class OMGLAccount : OMPersistentObject
    {
        public DateTime? EffectiveStartDate { get; set; }
        public DateTime? EffectiveEndDate { get; set; }

        public Guid? SegmentValue1ID { get; set; }
        public Guid? SegmentValue2ID { get; set; }
        public Guid? SegmentValue3ID { get; set; }
        public Guid? SegmentValue4ID { get; set; }
        public Guid? SegmentValue5ID { get; set; }
        public Guid? SegmentValue6ID { get; set; }
        public Guid? SegmentValue7ID { get; set; }
        public Guid? SegmentValue8ID { get; set; }

        public int? AllowPostingToActualIndicator { get; set; }
        public int? AllowPostingToBudgetIndicator { get; set; }
        public int? AllowPostingToEncumbranceIndicator { get; set; }
        public int? AllowPostingToCommitmentIndicator { get; set; }
        public int? AllowFundCheckingIndicator { get; set; }
        public decimal? ActualAmount { get; set; }
        public decimal? BudgetAmount { get; set; }
        public decimal? EncumbranceAmount { get; set; }
        public int? HasTransactionsIndicator { get; set; }
        public string ActivityNumber { get; set; }

        /// <summary>
        /// Adds no filtering or checks of its own. The result, including any null, comes straight
        /// from OfflineService.GetGLAccounts.
        /// </summary>
        public static List<OMGLAccount> GetGLAccounts(List<Guid> businessEntityIDs, List<Guid> costCentreIDs, List<Guid> naturalAccountIDs,
        List<Guid> activityIDs, DateTime documentDate, Guid? includingGLAccountId)
        {
            return OfflineService.Instance.GetGLAccounts(businessEntityIDs, costCentreIDs, naturalAccountIDs, activityIDs, documentDate, includingGLAccountId);
        }
    }
}
