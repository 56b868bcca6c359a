/*
 * Agreed price under a contract for one catalogue material.
 */
using System;
namespace DralaTec.Models
{
    public class OMContractWorkMaterial : OMPersistentObject
    {
        public Guid? ContractID { get; set; }
        public Guid? CatalogueID { get; set; }
        public decimal? AgreedPrice { get; set; }
    }
}
