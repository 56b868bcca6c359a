/*
 * Links one FMS setting to a location and to the WBS segment values that apply there. Location
 * loads lazily from LocationID through LoadOneToOne. On first read, WBSs asks OfflineService for
 * the rows whose FMSSettingZoneWBSItemID equals this object's ObjectID and caches them in the
 * list.
 */
using System;
using System.Linq;
using DralaTec.Common;
using Newtonsoft.Json;
using SQLite;

namespace DralaTec.Models
{
    public class OMFMSSettingZoneWBSItem : OMPersistentObject
    {
        #region Fields
        [JsonIgnore] private OMLocation location;
        [JsonIgnore] private LazyList<OMFMSSettingZoneWBSItemGLSegmentValue> wbss;
        #endregion
        #region Properties
        public Nullable<Guid> FMSSettingID { get; set; }
        public Nullable<Guid> LocationID { get; set; }

        [JsonIgnore, Ignore] public OMLocation Location { get { return LoadOneToOne(LocationID, ref location); } }
        [JsonIgnore, Ignore]
        public LazyList<OMFMSSettingZoneWBSItemGLSegmentValue> WBSs
        {
            get
            {
                // Created on first read, so callers get a list even when nothing loads.
                if (wbss == null) wbss = new LazyList<OMFMSSettingZoneWBSItemGLSegmentValue>();

                if (!wbss.IsLoaded)
                {
                    // Without an ObjectID, or when the service returns null, IsLoaded stays false
                    // and the empty list is returned, so the next read tries the load again.
                    if (ObjectID.HasValue)
                    {
                        var objects = OfflineService.Instance.GetOneToMany(typeof(OMFMSSettingZoneWBSItemGLSegmentValue), "FMSSettingZoneWBSItemID", ObjectID.Value);
                        if (objects != null)
                        {
                            wbss.AddRange(objects.Cast<OMFMSSettingZoneWBSItemGLSegmentValue>());
                            wbss.IsLoaded = true;
                        }
                    }
                }

                return wbss;
            }
        }
        #endregion
    }
}
