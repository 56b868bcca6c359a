/*
 * A point tied to a location or to equipment; its last date and readings are held as strings.
 */
using System;

namespace DralaTec.Models
{
    public class OMPoint : OMPersistentObject
    {
        public Guid? LocationID { get; set; }

        public Guid? EquipmentID { get; set; }

        public string LastDate { get; set; }

        public string LastReadings { get; set; }
    }
}
