/*
 * Agreed and original prices under a contract for one fixed-rate service item.
 */
using System;
namespace DralaTec.Models
{
    public class OMContractPriceService : OMPersistentObject
    {
        public Guid? ContractID { get; set; }
        public Guid? FixedRateID { get; set; }
        public decimal? AgreedPrice { get; set; }
        public decimal? OriginalPrice { get; set; }
    }
}
