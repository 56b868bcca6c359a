/*
 * Models an equipment item placed in a hierarchy, with its parent, location and type references
 * held as IDs. The Parent, Location and EquipmentType properties are marked JsonIgnore and SQLite
 * Ignore, so only the ID columns are serialized and stored. Their getters pass the ID and a
 * private cache field to the base class's LoadOneToOne.
 */
using Newtonsoft.Json;
using System;
using DralaTec.Resources;
using SQLite;

namespace DralaTec.Models
{
    public class OMEquipment : OMPersistentObject
    {
        [JsonIgnore]
        OMEquipment parent;
        public Guid? ParentID { get; set; }
        [JsonIgnore]
        [Ignore]
        public OMEquipment Parent
        {
            get
            {
                // The field is passed by ref so LoadOneToOne can fill the cache used by later
                // reads.
                return LoadOneToOne(ParentID, ref parent);
            }
        }

        public int? IsPhysicalEquipment { get; set; }
        public string IsPhysicalEquipmentText
        {
            get
            {
                // Only the value 1 shows Yes; 0, null or any other number shows No.
                return IsPhysicalEquipment == 1 ? DisplayableResources.Yes : DisplayableResources.No;
            }
        }

        [JsonIgnore]
        OMLocation location;
        public Guid? LocationID { get; set; }
        [JsonIgnore]
        [Ignore]
        public OMLocation Location
        {
            get
            {
                return LoadOneToOne(LocationID, ref location);
            }
        }

        [JsonIgnore]
        OMEquipmentType equipmentType;
        public Guid? EquipmentTypeID { get; set; }
        [JsonIgnore]
        [Ignore]
        public OMEquipmentType EquipmentType
        {
            get
            {
                return LoadOneToOne(EquipmentTypeID, ref equipmentType);
            }
        }
        public string StatusCode { get; set; }
        public string StatusText { get; set; }
        public string Description { get; set; }
        public string HierarchyPath { get; set; }
        public string FullPath { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public int? Children { get; set; }
        public bool Selectable { get; set; }
        public int? HasChild { get; set; }
    }
}
