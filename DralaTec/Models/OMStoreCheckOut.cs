/*
 * A checkout of items from a store by a user, with an issue date, a commit flag and the type and
 * number of the object it is attached to. Its item list is a plain property that is filled by
 * whoever builds it, not loaded lazily.
 */
using System;
using System.Collections.Generic;

namespace DralaTec.Models
{
    public class OMStoreCheckOut : OMPersistentObject
    {
        public Guid? UserID { get; set; }
        public DateTime? IssuanceDate { get; set; }
        public Guid? StoreID { get; set; }
        public string Description { get; set; }

        public int? IsCommitted { get; set; }
        public string AttachedObjectTypeName { get; set; }
        public string AttachedObjectNumber { get; set; }

        public List<OMStoreCheckOutItem> StoreCheckOutItems { get; set; }
    }
}
