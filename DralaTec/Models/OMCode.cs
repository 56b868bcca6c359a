/*
 * A code with its own code text, an optional parent code and a code type.
 */
using System;

namespace DralaTec.Models
{
    public class OMCode : OMPersistentObject
    {
        public string Code { get; set; }
        public Guid? ParentID { get; set; }
        public Guid? CodeTypeID { get; set; }
    }
}
