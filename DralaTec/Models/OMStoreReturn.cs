/*
 * A return of items to a store, which can be linked to its checkout and work. It holds a commit
 * flag, the user, the return date and a plain item list.
 */
using System;
using System.Collections.Generic;

namespace DralaTec.Models
{
    public class OMStoreReturn : OMPersistentObject
    {
        public Guid? StoreCheckOutID { get; set; }
        public Guid? StoreID { get; set; }
        
        public Guid? WorkID { get; set; }

        public string Description { get; set; }
        public int? IsCommitted { get; set; }
        public Guid? UserID { get; set; }
        public DateTime? ReturnDate { get; set; }

        public List<OMStoreReturnItem> StoreReturnItems { get; set; }
    }
}
