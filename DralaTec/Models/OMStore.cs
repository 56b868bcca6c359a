/*
 * A store at a location, with nullable int check-in and check-out flags, a store type, and
 * business entity and cost centre links.
 */
using System;

namespace DralaTec.Models
{
    public class OMStore : OMPersistentObject
    {
        public Guid? LocationID { get; set; }
        public int? IsActiveForCheckIn { get; set; }
        public int? IsActiveForCheckOut { get; set; }

        public int? StoreType { get; set; }

        public Guid? BusinessEntityID { get; set; }
        public Guid? CostCentreID { get; set; }
    }
}
