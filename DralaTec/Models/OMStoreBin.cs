/*
 * A bin inside a store, with a nullable int lock flag.
 */
using System;

namespace DralaTec.Models
{
    public class OMStoreBin : OMPersistentObject
    {
        public int? IsLocked { get; set; }
        public Guid? StoreID { get; set; }
    }
}
