/*
 * One target unit and conversion factor belonging to a unit conversion header.
 */
using System;

namespace DralaTec.Models
{
    public class OMUnitConversionTo : OMPersistentObject
    {
        public Guid? ToUnitOfMeasureID { get; set; }
        public Guid? UnitConversionID { get; set; }
        public decimal? ConversionFactor { get; set; }
    }
}
