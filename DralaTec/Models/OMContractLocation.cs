/*
 * Join record linking a contract to a location by their IDs.
 */
using System;

namespace DralaTec.Models
{
    public class OMContractLocation : OMPersistentObject
    {
        public Guid? ContractID { get; set; }
        public Guid? LocationID { get; set; }
    }
}
