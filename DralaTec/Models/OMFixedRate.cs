/*
 * Describes a fixed-rate or service-catalogue item as a persistent object: integer flags for
 * service catalogue and fixed rate, codes, descriptions, unit price, default charge-out and unit
 * of measure.
 */
using System;
namespace DralaTec.Models
{
    public class OMFixedRate : OMPersistentObject
    {
        #region Properties
        public Nullable<int> IsServiceCatalog { get; set; }
        public string SORCodeAndName { get; set; }
        public string LongDescription { get; set; }
        public string ItemCode { get; set; }
        public Nullable<int> IsFixedRate { get; set; }
        public Nullable<decimal> UnitPrice { get; set; }
        public Nullable<decimal> DefaultChargeOut { get; set; }
        public Nullable<Guid> UnitOfMeasureID { get; set; }
        #endregion
    }
}
