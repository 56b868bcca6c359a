/*
 * A conversion header naming the unit of measure it converts from.
 */
using System;

namespace DralaTec.Models
{
    public class OMUnitConversion : OMPersistentObject
    {
        public Guid? FromUnitOfMeasureID { get; set; }
    }
}
