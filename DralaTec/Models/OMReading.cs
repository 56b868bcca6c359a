/*
 * Persistent record of one nullable decimal reading and its date, optionally tied by ID to a
 * location, equipment and point.
 */
using System;

namespace DralaTec.Models
{
    public class OMReading : OMPersistentObject
    {
        #region database 

        public Guid? LocationID { get; set; }
        public Guid? EquipmentID { get; set; }
        public decimal? Reading { get; set; }
        public DateTime? DateOfReading { get; set; }
        public Guid? PointID { get; set; }

        #endregion
    }
}
