/*
 * Models a reported case that links by ID to a type code, a category code, a location, equipment
 * and a vendor. Each of these is resolved lazily through LoadOneToOne and cached in a backing
 * field. The resolved objects are marked to be left out of JSON and out of the SQLite table, so
 * only the ID columns are stored and sent. CreateNewCase builds an unsaved case prefilled from the
 * signed-in user and stamped with a new ID and the current local time.
 */
using DralaTec.Enums;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.ObjectModel;

namespace DralaTec.Models
{
    public class OMCase : OMPersistentObject
    {
        public Guid? CaseTypeID { get; set; }
        /// <summary>
        /// Cache for CaseType; LoadOneToOne fetches again once CaseTypeID no longer matches the
        /// cached object's ObjectID.
        /// </summary>
        [JsonIgnore]
        OMCode caseType;
        [JsonIgnore, Ignore]
        public OMCode CaseType => LoadOneToOne<OMCode>(CaseTypeID, ref caseType);

        public Guid? CaseCategoryID { get; set; }
        [JsonIgnore]
        OMCode caseCategory;
        [JsonIgnore, Ignore]
        public OMCode CaseCategory => LoadOneToOne<OMCode>(CaseCategoryID, ref caseCategory);

        public string CurrentActivityName { get; set; }

        public bool IsNew { get; set; }

        public Guid? RequestorID { get; set; }
        public string RequestorName { get; set; }
        public string RequestorCellPhone { get; set; }
        public string RequestorEmail { get; set; }
        public string RequestorPhone { get; set; }
        public string RequestorFax { get; set; }
        public DateTime? ReportedDateTime { get; set; }

        public Guid? LocationID { get; set; }
        [JsonIgnore]
        OMLocation location;
        [JsonIgnore, Ignore]
        public OMLocation Location => LoadOneToOne<OMLocation>(LocationID, ref location);

        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }

        public Guid? EquipmentID { get; set; }
        [JsonIgnore]
        OMEquipment equipment;
        [JsonIgnore, Ignore]
        public OMEquipment Equipment => LoadOneToOne<OMEquipment>(EquipmentID, ref equipment);

        public int? Priority { get; set; }
        /// <summary>
        /// Recomputed from Priority through CasePriority on every read.
        /// </summary>
        public string PriorityText => CasePriority.GetPriorityText(Priority);

        public string ProblemDescription { get; set; }
        public string ResolutionDescription { get; set; }

        public Guid? VendorID { get; set; }
        [JsonIgnore]
        OMVendor vendor;
        [JsonIgnore, Ignore]
        public OMVendor Vendor => LoadOneToOne<OMVendor>(VendorID, ref vendor);
        public int? Rating { get; set; }
        public string RatingRemarks { get; set; }

        [JsonIgnore]
        ObservableCollection<OMAttachment> attachments;
        public ObservableCollection<OMAttachment> Attachments
        {
            // The getter never returns null: a missing or null-assigned list is replaced by a new
            // empty collection when read.
            get { return attachments ?? (attachments = new ObservableCollection<OMAttachment>()); }
            set { SetProperty(ref attachments, value); }
        }

        public int? IsUrgent { get; set; }
        public int? WorksCount { get; set; }

        /// <summary>
        /// The ID is generated here, so the case has one before it is saved.
        /// </summary>
        public static OMCase CreateNewCase()
        {
            OMCase newCase = new OMCase();
            // Every requestor field is null when AppSession.User is null, because of the
            // null-conditional reads.
            newCase.RequestorID = AppSession.User?.ObjectID;
            newCase.RequestorName = AppSession.User?.ObjectName;
            newCase.RequestorPhone = AppSession.User?.Phone;
            newCase.RequestorEmail = AppSession.User?.Email;
            newCase.RequestorCellPhone = AppSession.User?.Cellphone;

            // Local time, not UTC.
            newCase.ReportedDateTime = DateTime.Now;
            newCase.ObjectID = Guid.NewGuid();
            newCase.IsNew = true;
            // New cases start at the "Start" activity with low priority.
            newCase.CurrentActivityName = "Start";
            newCase.Priority = CasePriority.Low;

            // Leaves the three text fields as empty strings rather than null on the returned case.
            if (string.IsNullOrEmpty(newCase.ProblemDescription))
            {
                newCase.ProblemDescription = string.Empty;
            }
            if (string.IsNullOrEmpty(newCase.ResolutionDescription))
            {
                newCase.ResolutionDescription = string.Empty;
            }
            if (string.IsNullOrEmpty(newCase.RatingRemarks))
            {
                newCase.RatingRemarks = string.Empty;
            }

            return newCase;
        }

    }
}
