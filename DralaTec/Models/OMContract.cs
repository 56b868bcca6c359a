/*
 * Models a service contract with a vendor: dates, contact details and a display label. Its types
 * of service load lazily through the OMContractTypeOfService join table and can be filtered by
 * parent code. GetContractsByWork picks a start time from a work order and asks OfflineService for
 * the contracts active for that location, type of service and time.
 */
using DralaTec.Common;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace DralaTec.Models
{
    public class OMContract : OMPersistentObject
    {
        public DateTime? ContractStartDate { get; set; }
        public DateTime? ContractEndDate { get; set; }

        public string ContactPerson { get; set; }
        public string ContactFax { get; set; }
        public string ContactEmail { get; set; }
        public string ContactCellphone { get; set; }
        public string ContactPhone { get; set; }
        public int? ProvideMaintenance { get; set; }
        public string CurrentActivityName { get; set; }

        public string VendorName { get; set; }

        public Guid? VendorID { get; set; }

        /// <summary>
        /// Joins the two parts with " - " only when both are present. "North" and "Annual" give
        /// "North - Annual", while a missing vendor name gives just "Annual".
        /// </summary>
        public string DisplayName
        {
            get { return (string.IsNullOrEmpty(VendorName) || string.IsNullOrEmpty(ObjectName)) ? VendorName + ObjectName : VendorName + " - " + ObjectName; }
        }

        LazyList<OMCode> typeOfServices;
        [JsonIgnore, Ignore]
        public LazyList<OMCode> TypeOfServices => LoadManyToMany<OMCode>(typeof(OMCode), "OMContractTypeOfService", "ContractID", "TypeOfServiceID", ref typeOfServices);

        /// <summary>
        /// A null typeOfWorkID returns every type of service; otherwise only those whose ParentID
        /// equals it are kept. Reading TypeOfServices here triggers the lazy load.
        /// </summary>
        public List<OMCode> GetTypeOfServices(Guid? typeOfWorkID)
        {
            List<OMCode> types = new List<OMCode>();

            foreach (OMCode typeOfService in TypeOfServices)
            {
                if (typeOfWorkID != null && typeOfService.ParentID != typeOfWorkID)
                {
                    continue;
                }

                types.Add(typeOfService);
            }
            return types;
        }

        public static List<OMContract> GetContractsByWork(OMWork work)
        {
            // Returns null, not an empty list, when the work has no type of service, no location
            // or no start time. The work itself must not be null.
            if (work.TypeOfService == null || work.Location == null)
            {
                return null;
            }

            DateTime? startWorkDateOrTime;

            // The scheduled start wins over the actual start when both are set.
            if (work.ScheduledStartDateTime != null)
            {
                 startWorkDateOrTime = work.ScheduledStartDateTime;
            }
            else if (work.ActualStartDateTime != null)
            {
                 startWorkDateOrTime = work.ActualStartDateTime;
            }
            else
            {
                return null;
            }

            return OfflineService.Instance.GetActiveContracts(work.Location, work.TypeOfService, (DateTime)startWorkDateOrTime);
        }
    }
}
