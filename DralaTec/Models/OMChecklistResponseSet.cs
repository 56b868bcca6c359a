/*
 * A response set with a score denominator; its responses are queried again on every read.
 */
using DralaTec.Common;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DralaTec.Models
{
    public class OMChecklistResponseSet : OMPersistentObject
    {
        public decimal? ScoreDenominator { get; set; }

        [Ignore]
        public List<OMChecklistResponse> ChecklistResponses
        {
            get
            {
                if (ObjectID == null)
                {
                    return null;
                }

                // Not cached: each access queries OfflineService. An unsaved set returns null, and
                // every response needs a DisplayOrder, because .Value throws on null.
                return OfflineService.Instance.GetOneToMany(typeof(OMChecklistResponse), "ChecklistResponseSetID", (Guid)ObjectID).Cast<OMChecklistResponse>().OrderBy((x) => x.DisplayOrder.Value).ToList();
            }
        }
    }
}
