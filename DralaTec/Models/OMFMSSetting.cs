/*
 * Holds facility settings and answers two questions: the SLA due date for a start date and
 * priority, and which WBS segment values apply to given locations. Current calls
 * OfflineService.GetFMSSetting on every read. GetApplicableWBSs checks each location against every
 * zone item in FMSSettingZoneWBSItems, which loads lazily through LoadOneToMany keyed on
 * FMSSettingID. From each zone whose location path is a prefix of the location's path, it collects
 * the GL segment value IDs.
 */
using System;
using System.Collections.Generic;
using DralaTec.Common;
using Newtonsoft.Json;
using SQLite;

namespace DralaTec.Models
{
    public class OMFMSSetting : OMPersistentObject
    {
        #region Fields
        /// <summary>
        /// Cache behind FMSSettingZoneWBSItems, filled on first read by LoadOneToMany.
        /// </summary>
        [JsonIgnore] private LazyList<OMFMSSettingZoneWBSItem> fmsSettingZoneWBSItems;
        #endregion
        #region Properties
        public Nullable<Guid> DefaultWorkBusinessEntityID { get; set; }
        public Nullable<Guid> DefaultWorkCostCentreID { get; set; }
        public Nullable<Guid> DefaultWorkNaturalAccountID { get; set; }
        public Nullable<int> WorkLowPrioritySLADays { get; set; }
        public Nullable<int> WorkMediumPrioritySLADays { get; set; }
        public Nullable<int> WorkHighPrioritySLADays { get; set; }
        public Nullable<int> ArcGISNearbyRadius { get; set; }

        /// <summary>
        /// Zone items whose FMSSettingID equals this object's ID; JsonIgnore and Ignore keep the
        /// loaded list out of JSON and the SQLite table.
        /// </summary>
        [JsonIgnore, Ignore] public LazyList<OMFMSSettingZoneWBSItem> FMSSettingZoneWBSItems { get { return LoadOneToMany("FMSSettingID", ref fmsSettingZoneWBSItems); } }
        public static OMFMSSetting Current { get { return OfflineService.Instance.GetFMSSetting(); } }
        #endregion
        #region Methods
        /// <summary>
        /// Maps priority 0, 1 and 2 to the low, medium and high day counts and adds that count to
        /// startDate, returning null when the count is unset. Example: priority 2 with
        /// WorkHighPrioritySLADays 3 and a start of 10:00 gives 10:00 three days later.
        /// </summary>
        public DateTime? GetWorkSLADateTime(DateTime startDate, int priority)
        {
            // Values outside 0..2 throw here, because the final else branch would otherwise accept
            // every remaining value as high priority.
            if (priority < 0 || priority > 2) throw new ArgumentException("Priority must be greater than/equal to 0 and smaller than/equal to 2.", "priority");
            if (priority == 0)
            {
                if (!WorkLowPrioritySLADays.HasValue) return null;
                return startDate.AddDays(WorkLowPrioritySLADays.Value);
            }
            else if (priority == 1)
            {
                if (!WorkMediumPrioritySLADays.HasValue) return null;
                return startDate.AddDays(WorkMediumPrioritySLADays.Value);
            }
            else
            {
                if (!WorkHighPrioritySLADays.HasValue) return null;
                return startDate.AddDays(WorkHighPrioritySLADays.Value);
            }
        }

        /// <summary>
        /// Wraps one location in a list; a null location gives an empty list, not null.
        /// </summary>
        public List<Guid> GetApplicableWBSs(OMLocation location)
        {
            if (location == null) return new List<Guid>();
            return GetApplicableWBSs(new List<OMLocation>() { location });
        }

        /// <summary>
        /// The result keeps first-seen order, and the HashSet drops repeats, so a segment value
        /// shared by several zones or locations appears once. Null or empty input gives an empty
        /// list.
        /// </summary>
        public List<Guid> GetApplicableWBSs(List<OMLocation> locations)
        {
            var result = new List<Guid>();
            if (locations != null && locations.Count > 0)
            {
                var setGLSegmentValueIDs = new HashSet<Guid>();
                foreach (var location in locations)
                {
                    foreach (var zone in FMSSettingZoneWBSItems)
                    {
                        // A location matches when its HierarchyPath starts with the zone
                        // location's path, compared ordinally and case-sensitively. A zone
                        // therefore covers its own location and any location whose path extends
                        // it. Zones without a loaded Location are skipped.
                        if (zone.Location != null && location.HierarchyPath.StartsWith(zone.Location.HierarchyPath, StringComparison.Ordinal))
                        {
                            foreach (var wbs in zone.WBSs)
                            {
                                // WBS entries without a GLSegmentValueID contribute nothing.
                                if (wbs.GLSegmentValueID.HasValue)
                                {
                                    if (!setGLSegmentValueIDs.Contains(wbs.GLSegmentValueID.Value))
                                    {
                                        setGLSegmentValueIDs.Add(wbs.GLSegmentValueID.Value);
                                        result.Add(wbs.GLSegmentValueID.Value);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
        #endregion
    }
}
