/*
 * Agreed price under a contract for one fixed-rate service.
 */
using System;
namespace DralaTec.Models
{
    public class OMContractWorkService : OMPersistentObject
    {
        public Guid? ContractID { get; set; }
        public Guid? FixedRateID { get; set; }
        public decimal? AgreedPrice { get; set; }
    }
}
