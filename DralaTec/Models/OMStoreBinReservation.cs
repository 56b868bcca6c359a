/*
 * Reserved base quantity of a catalogue item in one store bin.
 */
using System;

namespace DralaTec.Models
{
    public class OMStoreBinReservation : OMPersistentObject
    {
        public Guid? StoreBinID { get; set; }
        public Guid? CatalogueID { get; set; }
        public decimal? BaseQuantityReserved { get; set; }
    }
}
