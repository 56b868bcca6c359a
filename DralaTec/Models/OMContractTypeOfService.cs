/*
 * Join row for the contract and type-of-service link; unlike the other models, it has no ObjectID.
 */
using System;

namespace DralaTec.Models
{
    public class OMContractTypeOfService
    {
        public Guid? ContractID { get; set; }
        public Guid? TypeOfServiceID { get; set; }


    }
}
