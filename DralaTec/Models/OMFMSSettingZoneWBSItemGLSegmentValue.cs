/*
 * Row pairing a zone WBS item ID with a GL segment value ID.
 */
using System;
namespace DralaTec.Models
{
    public class OMFMSSettingZoneWBSItemGLSegmentValue
    {
        public Nullable<Guid> FMSSettingZoneWBSItemID { get; set; }
        public Nullable<Guid> GLSegmentValueID { get; set; }
    }
}
