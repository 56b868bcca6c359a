/*
 * Models a location in a hierarchy, with its type and parent held as IDs and resolved through
 * LoadOneToOne, as in the equipment model. The resolved objects are excluded from JSON and from
 * the SQLite table.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DralaTec.Models
{
    public class OMLocation : OMPersistentObject
    {
        public int? IsPhysicalLocation { get; set; }

        [JsonIgnore]
        OMLocationType locationType;
        public Guid? LocationTypeID { get; set; }
        [JsonIgnore]
        [Ignore]
        public OMLocationType LocationType
        {
            get
            {
                return LoadOneToOne(LocationTypeID, ref locationType);
            }
        }

        [JsonIgnore]
        OMLocation parent;
        public Guid? ParentID { get; set; }
        [JsonIgnore]
        [Ignore]
        public OMLocation Parent
        {
            get
            {
                return LoadOneToOne(ParentID, ref parent);
            }
        }

        public string HierarchyPath { get; set; }
        public string FullPath { get; set; }
        public string CustomPath
        {
            get
            {
                // Drops the first 16 characters of FullPath, so FullPath must be at least 16
                // characters long or Substring throws. A 20-character path returns its last 4
                // characters, and a null FullPath returns null.
                return FullPath?.Substring(16);
            }
        }
        public DateTime? EffectiveStartDate { get; set; }
        public DateTime? EffectiveEndDate { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public int? Children { get; set; }
        public bool HasAccess { get; set; }
        public bool Selectable { get; set; }
        public int? HasChild { get; set; }
    }
}
