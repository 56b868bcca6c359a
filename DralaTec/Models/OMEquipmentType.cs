/*
 * Equipment type record with its tree path and optional parent type ID.
 */
using System;

namespace DralaTec.Models
{
    public class OMEquipmentType : OMPersistentObject
    {
        public string FullPath { get; set; }
        public Guid? ParentID { get; set; }
    }
}
