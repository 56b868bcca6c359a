/*
 * Location type record with an optional parent type and an internal code.
 */
using System;

namespace DralaTec.Models
{
    public class OMLocationType : OMPersistentObject
    {
        public Guid? ParentID { get; set; }
        public string InternalCode { get; set; }
    }
}
