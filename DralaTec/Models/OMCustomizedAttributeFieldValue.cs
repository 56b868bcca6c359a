/*
 * Stores one field value, by column name, for an attached object.
 */
using System;

namespace DralaTec.Models
{
    public class OMCustomizedAttributeFieldValue : OMPersistentObject
    {
        public Guid? AttachedObjectID { get; set; }
        public String ColumnName { get; set; }
        public String FieldValue { get; set; }
    }
}
