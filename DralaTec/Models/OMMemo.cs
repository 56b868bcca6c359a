/*
 * A memo attached to another object by ID, with the time it was added.
 */
using System;

namespace DralaTec.Models
{
    public class OMMemo : OMPersistentObject
    {
        public Guid? AttachedObjectID { get; set; }
        public DateTime? AddMemoDateTime { get; set; }
    }
}
