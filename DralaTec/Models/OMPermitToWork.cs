/*
 * Stores a permit-to-work's current activity name and optional linked work.
 */
using System;

namespace DralaTec.Models
{
    public class OMPermitToWork : OMPersistentObject
    {
        public string CurrentActivityName { get; set; }
        public Guid? WorkID { get; set; }
    }
}
