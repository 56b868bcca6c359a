/*
 * Holds one work order as a bindable record that is kept in the local SQLite database and
 * serialized with Newtonsoft.Json. Each stored value goes through SetProperty. Setters for ID
 * values also raise a change notice for the matching object property, whose getter resolves it
 * through LoadOneToOne with the ID and a private cache field. The Priority and
 * ScheduledStartDateTime setters recompute ScheduledEndDateTime from the SLA lookup on
 * OMFMSSetting.Current. Changes to the scheduled or actual end raise a notice for
 * ContractorTimeliness. CreateNewWork builds a new record with defaults and relies on those
 * setters running in the order it assigns them.
 */
using DralaTec.Extensions;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.ObjectModel;

namespace DralaTec.Models
{
    /// <summary>
    /// Members used here but not declared in this class, such as ObjectID, CurrentActivityName,
    /// SetProperty, NotifyPropertyChanged and LoadOneToOne, come from the
    /// OMApprovalPersistentObject base chain.
    /// </summary>
    public class OMWork : OMApprovalPersistentObject
    {
        #region database

        Guid? _ApprovalProcessID;
        /// <summary>
        /// Plain stored values follow one pattern: the getter returns the backing field, and the
        /// setter passes that field by ref to SetProperty. SetProperty writes it and returns a flag
        /// that the richer setters below use as "changed".
        /// </summary>
        public Guid? ApprovalProcessID
        {
            get { return _ApprovalProcessID; }
            set { SetProperty(ref _ApprovalProcessID, value); }
        }
        bool _IsNew = false;
        /// <summary>
        /// Defaults to false for any instance not built by CreateNewWork, which sets it true.
        /// </summary>
        public bool IsNew // - STORE IN DB
        {
            get { return _IsNew; }
            set { SetProperty(ref _IsNew, value); }
        }
        bool? _IsAssignedToUser;
        /// <summary>
        /// Nullable, so "not yet known" stays distinct from false.
        /// </summary>
        public bool? IsAssignedToUser // - STORE IN DB
        {
            get { return _IsAssignedToUser; }
            set { SetProperty(ref _IsAssignedToUser, value); }
        }

        Guid? _CaseID;
        /// <summary>
        /// The case link is kept as both an ID and a display number, and the two are set
        /// independently of each other.
        /// </summary>
        public Guid? CaseID
        {
            get { return _CaseID; }
            set { SetProperty(ref _CaseID, value); }
        }
        string _CaseNumber;
        public string CaseNumber
        {
            get { return _CaseNumber; }
            set { SetProperty(ref _CaseNumber, value); }
        }


        Guid? _LocationID;
        public Guid? LocationID
        {
            get { return _LocationID; }
            set
            {
                // A notice for Location is raised only when the ID really changed. It tells
                // bindings to re-read Location, whose getter passes the new ID to LoadOneToOne.
                var changed = SetProperty(ref _LocationID, value);
                if (changed)
                {
                    // - RESET CONTENT
                    NotifyPropertyChanged("Location");
                }
            }
        }
        decimal? _Latitude;
        /// <summary>
        /// The coordinates are nullable decimals and are set independently of LocationID.
        /// </summary>
        public decimal? Latitude
        {
            get { return _Latitude; }
            set { SetProperty(ref _Latitude, value); }
        }
        decimal? _Longitude;
        public decimal? Longitude
        {
            get { return _Longitude; }
            set { SetProperty(ref _Longitude, value); }
        }

        string _WorkDescription;
        public string WorkDescription
        {
            get { return _WorkDescription; }
            set { SetProperty(ref _WorkDescription, value); }
        }

        Guid? _EquipmentID;
        public Guid? EquipmentID
        {
            get { return _EquipmentID; }
            set
            {
                // Same pattern as LocationID: a real change raises a notice for Equipment so that
                // its LoadOneToOne getter is read again.
                var changed = SetProperty(ref _EquipmentID, value);
                if (changed)
                {
                    // - RESET CONTENT
                    NotifyPropertyChanged("Equipment");
                }
            }
        }

        Guid? _RequestorID;
        public Guid? RequestorID
        {
            get { return _RequestorID; }
            set { SetProperty(ref _RequestorID, value); }
        }
        string _RequestorName;
        /// <summary>
        /// The requestor details are free text kept beside RequestorID. CreateNewWork fills only
        /// RequestorName.
        /// </summary>
        public string RequestorName
        {
            get { return _RequestorName; }
            set { SetProperty(ref _RequestorName, value); }
        }

        string _RequestorPhone;
        public string RequestorPhone
        {
            get { return _RequestorPhone; }
            set { SetProperty(ref _RequestorPhone, value); }
        }

        string _RequestorCellPhone;
        public string RequestorCellPhone
        {
            get { return _RequestorCellPhone; }
            set { SetProperty(ref _RequestorCellPhone, value); }
        }

        string _RequestorEmail;
        public string RequestorEmail
        {
            get { return _RequestorEmail; }
            set { SetProperty(ref _RequestorEmail, value); }
        }

        Guid? _ScheduledWorkID;
        /// <summary>
        /// The link to a scheduled work is kept as an ID, a number and a name, each set on its own.
        /// </summary>
        public Guid? ScheduledWorkID
        {
            get { return _ScheduledWorkID; }
            set { SetProperty(ref _ScheduledWorkID, value); }
        }
        string _ScheduledWorkNumber;
        public string ScheduledWorkNumber
        {
            get { return _ScheduledWorkNumber; }
            set { SetProperty(ref _ScheduledWorkNumber, value); }
        }
        string _ScheduledWorkName;
        public string ScheduledWorkName
        {
            get { return _ScheduledWorkName; }
            set { SetProperty(ref _ScheduledWorkName, value); }
        }

        Guid? _TypeOfWorkID;
        public Guid? TypeOfWorkID
        {
            get { return _TypeOfWorkID; }
            set
            {
                // IsCMWork and IsPMWork are derived from TypeOfWork, and this setter raises a
                // notice for TypeOfWork only.
                var changed = SetProperty(ref _TypeOfWorkID, value);
                if (changed)
                {
                    // - RESET CONTENT
                    NotifyPropertyChanged("TypeOfWork");
                }
            }
        }

        Guid? _TypeOfServiceID;
        public Guid? TypeOfServiceID
        {
            get { return _TypeOfServiceID; }
            set
            {
                var changed = SetProperty(ref _TypeOfServiceID, value);
                if (changed)
                {
                    // - RESET CONTENT
                    NotifyPropertyChanged("TypeOfService");
                }
            }
        }

        Guid? _TypeOfProblemID;
        public Guid? TypeOfProblemID
        {
            get { return _TypeOfProblemID; }
            set
            {
                var changed = SetProperty(ref _TypeOfProblemID, value);
                if (changed)
                {
                    // - RESET CONTENT
                    NotifyPropertyChanged("TypeOfProblem");
                }
            }
        }

        int? _Priority;
        public int? Priority
        {
            get { return _Priority; }
            set
            {
                // After a real change, the scheduled end is recomputed. With both start and
                // priority present, it becomes GetWorkSLADateTime(start, priority). Otherwise the
                // current end is kept, and if that is empty the start is copied in, which may
                // itself be null. Example: a start is set and priority is cleared to null, so the
                // end stays as it was, or becomes the start if it had none.
                var changed = SetProperty(ref _Priority, value);
                if (changed)
                {
                    DateTime? scheduledEndDateTime = ScheduledEndDateTime;
                    if (ScheduledStartDateTime.HasValue)
                    {
                        if (Priority.HasValue)
                        {
                            // Whenever both inputs are present, this overwrites any end entered by
                            // hand.
                            scheduledEndDateTime = OMFMSSetting.Current.GetWorkSLADateTime(ScheduledStartDateTime.Value, Priority.Value);
                        }
                    }
                    // This fallback keeps the end filled whenever a start exists, so
                    // ContractorTimeliness has a schedule to compare against.
                    if (!scheduledEndDateTime.HasValue)
                    {
                        scheduledEndDateTime = ScheduledStartDateTime;
                    }
                    // Assigning through the property rather than the field lets the
                    // ScheduledEndDateTime setter raise the ContractorTimeliness notice.
                    ScheduledEndDateTime = scheduledEndDateTime;
                }
            }
        }

        DateTime? _ScheduledStartDateTime;
        public DateTime? ScheduledStartDateTime
        {
            get { return _ScheduledStartDateTime; }
            set
            {
                // Mirrors the Priority setter, so start and priority can be set in either order:
                // whichever is set second finds the other present and produces the SLA end.
                // Example: setting priority 2 first with no start leaves the end as it was, or
                // null. Setting a start afterwards computes the end from that start and priority
                // 2.
                var changed = SetProperty(ref _ScheduledStartDateTime, value);
                if (changed)
                {
                    DateTime? scheduledEndDateTime = ScheduledEndDateTime;
                    if (ScheduledStartDateTime.HasValue)
                    {
                        if (Priority.HasValue)
                        {
                            scheduledEndDateTime = OMFMSSetting.Current.GetWorkSLADateTime(ScheduledStartDateTime.Value, Priority.Value);
                        }
                    }
                    if (!scheduledEndDateTime.HasValue)
                    {
                        scheduledEndDateTime = ScheduledStartDateTime;
                    }
                    ScheduledEndDateTime = scheduledEndDateTime;
                }
            }
        }
        DateTime? _ScheduledEndDateTime;
        public DateTime? ScheduledEndDateTime
        {
            get { return _ScheduledEndDateTime; }
            set
            {
                // A real change tells bindings that ContractorTimeliness may differ, because it
                // compares this value with ActualEndDateTime.
                var changed = SetProperty(ref _ScheduledEndDateTime, value);
                if (changed)
                {
                    // - COMPUTE FOR CONTRACTOR TIMELINESS
                    NotifyPropertyChanged("ContractorTimeliness");
                }
            }
        }
        DateTime? _AcknowledgementDateTime;
        /// <summary>
        /// Stored only. No SLA or timeliness logic in this class reads the acknowledgement or
        /// arrival times.
        /// </summary>
        public DateTime? AcknowledgementDateTime
        {
            get { return _AcknowledgementDateTime; }
            set { SetProperty(ref _AcknowledgementDateTime, value); }
        }
        DateTime? _ArrivalDateTime;
        public DateTime? ArrivalDateTime
        {
            get { return _ArrivalDateTime; }
            set { SetProperty(ref _ArrivalDateTime, value); }
        }
        string _Remarks;
        public string Remarks
        {
            get { return _Remarks; }
            set { SetProperty(ref _Remarks, value); }
        }

        Guid? _ContractID;
        public Guid? ContractID
        {
            get { return _ContractID; }
            set
            {
                var changed = SetProperty(ref _ContractID, value);
                if (changed)
                {
                    // - RESET CONTENT
                    NotifyPropertyChanged("Contract");
                }
            }
        }
        int? _CostRequiredIndicator;
        /// <summary>
        /// A nullable int, not a bool; this class gives no meaning to its values.
        /// </summary>
        public int? CostRequiredIndicator
        {
            get { return _CostRequiredIndicator; }
            set { SetProperty(ref _CostRequiredIndicator, value); }
        }
        decimal? _EstimatedWorkCost;
        /// <summary>
        /// Nullable, so an unset cost stays distinct from a cost of zero.
        /// </summary>
        public decimal? EstimatedWorkCost
        {
            get { return _EstimatedWorkCost; }
            set { SetProperty(ref _EstimatedWorkCost, value); }
        }

        Guid? _ExpenseAccountID;
        /// <summary>
        /// A real change raises a notice for ExpenseAccount, which resolves the account object from
        /// this ID.
        /// </summary>
        public Guid? ExpenseAccountID
        {
            get { return _ExpenseAccountID; }
            set
            {
                var changed = SetProperty(ref _ExpenseAccountID, value);
                if (changed)
                {
                    // - RESET CONTENT
                    NotifyPropertyChanged("ExpenseAccount");
                }
            }
        }

        int? _IsEquipmentDown;
        /// <summary>
        /// Despite the name, this is a nullable int. This class attaches no meaning to its values
        /// and does not tie it to the down start and end times below.
        /// </summary>
        public int? IsEquipmentDown
        {
            get { return _IsEquipmentDown; }
            set { SetProperty(ref _IsEquipmentDown, value); }
        }
        DateTime? _EquipmentDownStartDateTime;
        public DateTime? EquipmentDownStartDateTime
        {
            get { return _EquipmentDownStartDateTime; }
            set { SetProperty(ref _EquipmentDownStartDateTime, value); }
        }
        DateTime? _EquipmentDownEndDateTime;
        public DateTime? EquipmentDownEndDateTime
        {
            get { return _EquipmentDownEndDateTime; }
            set { SetProperty(ref _EquipmentDownEndDateTime, value); }
        }
        int? _PercentageComplete;
        /// <summary>
        /// No range check is made here, so values outside 0 to 100 are accepted.
        /// </summary>
        public int? PercentageComplete
        {
            get { return _PercentageComplete; }
            set { SetProperty(ref _PercentageComplete, value); }
        }

        Guid? _CauseOfProblemID;
        public Guid? CauseOfProblemID
        {
            get { return _CauseOfProblemID; }
            set
            {
                var changed = SetProperty(ref _CauseOfProblemID, value);
                if (changed)
                {
                    // - RESET CONTENT
                    NotifyPropertyChanged("CauseOfProblem");
                }
            }
        }
        Guid? _ResolutionID;
        public Guid? ResolutionID
        {
            get { return _ResolutionID; }
            set
            {
                var changed = SetProperty(ref _ResolutionID, value);
                if (changed)
                {
                    // - RESET CONTENT
                    NotifyPropertyChanged("Resolution");
                }
            }
        }
        string _CauseOfProblemText;
        /// <summary>
        /// Free text kept beside CauseOfProblemID. The two are set independently, and this text is
        /// not derived from the code.
        /// </summary>
        public string CauseOfProblemText
        {
            get { return _CauseOfProblemText; }
            set { SetProperty(ref _CauseOfProblemText, value); }
        }
        string _ResolutionDescription;
        /// <summary>
        /// Free text kept beside ResolutionID and set independently of it.
        /// </summary>
        public string ResolutionDescription
        {
            get { return _ResolutionDescription; }
            set { SetProperty(ref _ResolutionDescription, value); }
        }

        Guid? _ActualTypeOfWorkID;
        /// <summary>
        /// The Actual codes are recorded separately from the requested TypeOfWork, TypeOfService
        /// and TypeOfProblem. IsCMWork and IsPMWork read only the requested TypeOfWork.
        /// </summary>
        public Guid? ActualTypeOfWorkID
        {
            get { return _ActualTypeOfWorkID; }
            set
            {
                var changed = SetProperty(ref _ActualTypeOfWorkID, value);
                if (changed)
                {
                    // - RESET CONTENT
                    NotifyPropertyChanged("ActualTypeOfWork");
                }
            }
        }
        Guid? _ActualTypeOfServiceID;
        public Guid? ActualTypeOfServiceID
        {
            get { return _ActualTypeOfServiceID; }
            set
            {
                var changed = SetProperty(ref _ActualTypeOfServiceID, value);
                if (changed)
                {
                    // - RESET CONTENT
                    NotifyPropertyChanged("ActualTypeOfService");
                }
            }
        }
        Guid? _ActualTypeOfProblemID;
        public Guid? ActualTypeOfProblemID
        {
            get { return _ActualTypeOfProblemID; }
            set
            {
                var changed = SetProperty(ref _ActualTypeOfProblemID, value);
                if (changed)
                {
                    // - RESET CONTENT
                    NotifyPropertyChanged("ActualTypeOfProblem");
                }
            }
        }
        DateTime? _ActualStartDateTime;
        /// <summary>
        /// Not read by ContractorTimeliness, so changing it raises no extra notice.
        /// </summary>
        public DateTime? ActualStartDateTime
        {
            get { return _ActualStartDateTime; }
            set { SetProperty(ref _ActualStartDateTime, value); }
        }
        DateTime? _ActualEndDateTime;
        public DateTime? ActualEndDateTime
        {
            get { return _ActualEndDateTime; }
            set
            {
                // A real change raises the ContractorTimeliness notice, as the scheduled end does,
                // because the getter compares the two.
                var changed = SetProperty(ref _ActualEndDateTime, value);
                if (changed)
                {
                    // - COMPUTE FOR CONTRACTOR TIMELINESS
                    NotifyPropertyChanged("ContractorTimeliness");
                }
            }
        }

        /// <summary>
        /// Computed on each read and left out of JSON, so it never holds a stale stored value.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int ContractorTimeliness
        {
            get
            {
                // A lifted comparison of nullable DateTimes is false when either side is null, so
                // a missing actual or scheduled end counts as NotMet. Example: a scheduled end of
                // 17:00 with an actual end of 17:00 gives Met; an actual end of 17:01 gives
                // NotMet.
                if (ActualEndDateTime <= ScheduledEndDateTime)
                {
                    // The enum is returned as its int value, so callers compare against the cast
                    // WorkContractorTimeliness members.
                    return (int)WorkContractorTimeliness.Met;
                }
                return (int)WorkContractorTimeliness.NotMet;
            }
        }


        Guid? _ChecklistID;
        public Guid? ChecklistID
        {
            get { return _ChecklistID; }
            set
            {
                var changed = SetProperty(ref _ChecklistID, value);
                if (changed)
                {
                    // - RESET CONTENT
                    NotifyPropertyChanged("Checklist");
                }
            }
        }

        int? _ContractorQualityOfWork;
        /// <summary>
        /// Nullable int with no range enforced here.
        /// </summary>
        public int? ContractorQualityOfWork
        {
            get { return _ContractorQualityOfWork; }
            set { SetProperty(ref _ContractorQualityOfWork, value); }
        }

        #endregion

        #region json
        
        [Newtonsoft.Json.JsonIgnore]
        public bool IsCMWork
        {
            get
            {
                // True when TypeOfWork is present and its ObjectName passes the Is extension check
                // against the Fix-it and Corrective Work names in WorkType. A null TypeOfWork
                // gives false without touching ObjectName.
                return TypeOfWork != null && TypeOfWork.ObjectName.Is(WorkType.Fixit, WorkType.CorrectiveWork);
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        public bool IsPMWork
        {
            get
            {
                // Plain == is an exact, case-sensitive match, so ObjectName must equal the
                // WorkType.PreventiveWork text character for character.
                return TypeOfWork != null && TypeOfWork.ObjectName == WorkType.PreventiveWork;
            }
        }

        [JsonIgnore]
        ObservableCollection<OMAttachment> attachments;
        public ObservableCollection<OMAttachment> Attachments
        {
            get
            {
                // The getter creates an empty collection on first read, and again after null has
                // been set, so callers never receive null. That lazy creation bypasses SetProperty
                // and raises no notice.
                return attachments ?? (attachments = new ObservableCollection<OMAttachment>());
            }
            set { SetProperty(ref attachments, value); }
        }
        ObservableCollection<OMTaskChecklistItem> taskChecklistItems;
        public ObservableCollection<OMTaskChecklistItem> TaskChecklistItems
        {
            get
            {
                // Same lazy creation as Attachments.
                return taskChecklistItems ?? (taskChecklistItems = new ObservableCollection<OMTaskChecklistItem>());
            }
            set { SetProperty(ref taskChecklistItems, value); }
        }

        [Newtonsoft.Json.JsonIgnore]
        ObservableCollection<OMCustomApprovalHierarchyLevel> customApprovalHierarchyLevels;
        public ObservableCollection<OMCustomApprovalHierarchyLevel> CustomApprovalHierarchyLevels
        {
            get
            {
                // Same lazy creation as Attachments. Nothing in this class fills these levels, so
                // they hold only what callers add.
                return customApprovalHierarchyLevels ?? (customApprovalHierarchyLevels = new ObservableCollection<OMCustomApprovalHierarchyLevel>());
            }
            set { SetProperty(ref customApprovalHierarchyLevels, value); }
        }

        [Newtonsoft.Json.JsonIgnore]
        OMLocation location;
        [IgnoreAttribute] // - IgnoreAttribute IMPORTANT to ignore writing in local db with SQLite, not serializable instance

        [Newtonsoft.Json.JsonIgnore]
        public OMLocation Location
        {
            get
            {
                // Passes the ID together with the private cache field by ref, so LoadOneToOne can
                // fill and reuse that field. The property has no setter and changes only through
                // LocationID.
                return LoadOneToOne(LocationID, ref location);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        OMEquipment equipment;
        [IgnoreAttribute] // - IgnoreAttribute IMPORTANT to ignore writing in local db with SQLite, not serializable instance

        [Newtonsoft.Json.JsonIgnore]
        public OMEquipment Equipment
        {
            get
            {
                // Resolved the same way as Location, from EquipmentID and its own cache field.
                return LoadOneToOne(EquipmentID, ref equipment);
            }
        }

        //------ TypeOfWork

        [Newtonsoft.Json.JsonIgnore]
        OMCode typeOfWork;
        [IgnoreAttribute] // - IgnoreAttribute IMPORTANT to ignore writing in local db with SQLite, not serializable instance

        [Newtonsoft.Json.JsonIgnore]
        public OMCode TypeOfWork
        {
            get
            {
                // Read by IsCMWork and IsPMWork on every call, so each check goes through
                // LoadOneToOne.
                return LoadOneToOne(TypeOfWorkID, ref typeOfWork);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        OMCode typeOfService;
        [IgnoreAttribute] // - IgnoreAttribute IMPORTANT to ignore writing in local db with SQLite, not serializable instance

        [Newtonsoft.Json.JsonIgnore]
        public OMCode TypeOfService
        {
            get
            {
                return LoadOneToOne(TypeOfServiceID, ref typeOfService);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        OMCode typeOfProblem;
        [IgnoreAttribute] // - IgnoreAttribute IMPORTANT to ignore writing in local db with SQLite, not serializable instance

        [Newtonsoft.Json.JsonIgnore]
        public OMCode TypeOfProblem
        {
            get
            {
                return LoadOneToOne(TypeOfProblemID, ref typeOfProblem);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        OMContract contract;
        [IgnoreAttribute] // - IgnoreAttribute IMPORTANT to ignore writing in local db with SQLite, not serializable instance

        [Newtonsoft.Json.JsonIgnore]
        public OMContract Contract
        {
            get
            {
                // Resolved from ContractID through its own cache field, like the other lookups.
                return LoadOneToOne(ContractID, ref contract);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        OMGLAccount expenseAccount;
        [IgnoreAttribute] // - IgnoreAttribute IMPORTANT to ignore writing in local db with SQLite, not serializable instance

        [Newtonsoft.Json.JsonIgnore]
        public OMGLAccount ExpenseAccount
        {
            get
            {
                return LoadOneToOne(ExpenseAccountID, ref expenseAccount);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        OMUser technician;
        /// <summary>
        /// Held as a full user object set by callers, not resolved from an ID like the lookups
        /// around it.
        /// </summary>
        public OMUser Technician
        {
            get
            {
                return technician;
            }
            set { SetProperty(ref technician, value); }
        }

        [Newtonsoft.Json.JsonIgnore]
        OMCode causeOfProblem;
        [IgnoreAttribute] // - IgnoreAttribute IMPORTANT to ignore writing in local db with SQLite, not serializable instance

        [Newtonsoft.Json.JsonIgnore]
        public OMCode CauseOfProblem
        {
            get
            {
                // Each code lookup keeps its own cache field, so the requested and actual codes
                // never share a cached object.
                return LoadOneToOne(CauseOfProblemID, ref causeOfProblem);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        OMCode resolution;
        [IgnoreAttribute] // - IgnoreAttribute IMPORTANT to ignore writing in local db with SQLite, not serializable instance

        [Newtonsoft.Json.JsonIgnore]
        public OMCode Resolution
        {
            get
            {
                return LoadOneToOne(ResolutionID, ref resolution);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        OMCode actualTypeOfWork;
        [IgnoreAttribute] // - IgnoreAttribute IMPORTANT to ignore writing in local db with SQLite, not serializable instance

        [Newtonsoft.Json.JsonIgnore]
        public OMCode ActualTypeOfWork
        {
            get
            {
                return LoadOneToOne(ActualTypeOfWorkID, ref actualTypeOfWork);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        OMCode actualTypeOfService;
        [IgnoreAttribute] // - IgnoreAttribute IMPORTANT to ignore writing in local db with SQLite, not serializable instance

        [Newtonsoft.Json.JsonIgnore]
        public OMCode ActualTypeOfService
        {
            get
            {
                return LoadOneToOne(ActualTypeOfServiceID, ref actualTypeOfService);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        OMCode actualTypeOfProblem;
        [IgnoreAttribute] // - IgnoreAttribute IMPORTANT to ignore writing in local db with SQLite, not serializable instance

        [Newtonsoft.Json.JsonIgnore]
        public OMCode ActualTypeOfProblem
        {
            get
            {
                return LoadOneToOne(ActualTypeOfProblemID, ref actualTypeOfProblem);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        OMChecklist checklist;
        [IgnoreAttribute] // - IgnoreAttribute IMPORTANT to ignore writing in local db with SQLite, not serializable instance

        [Newtonsoft.Json.JsonIgnore]
        public OMChecklist Checklist
        {
            get
            {
                // Resolved from ChecklistID. TaskChecklistItems is a separate in-memory collection
                // and is not filled from this checklist here.
                return LoadOneToOne(ChecklistID, ref checklist);
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Builds a work record with a distinct Guid, marked new, at the Start activity, with
        /// priority 1, a schedule beginning now, the current user as requestor and empty text
        /// fields. Nothing is saved here.
        /// </summary>
        public static OMWork CreateNewWork()
        {
            var newWork = new OMWork(); // - CREATE ONE NEW INSTANCE (DATABASE OBJECT)

            // Each call assigns a fresh Guid, so separately created works get distinct ObjectIDs.
            newWork.ObjectID = Guid.NewGuid();
            newWork.IsNew = true;
            newWork.CurrentActivityName = "Start";
            // - PRIORITY
            newWork.Priority = 1;

            // - START DATETIME
            newWork.ScheduledStartDateTime = DateTime.Now;

            // - END DATETIME
            if (newWork.Priority.HasValue)
            {
                // Setting Priority while the start was still null left the end empty, and setting
                // the start then ran the SLA calculation. This line computes it again from a
                // second DateTime.Now read, so its base can be slightly later than the stored
                // start.
                newWork.ScheduledEndDateTime = OMFMSSetting.Current.GetWorkSLADateTime(DateTime.Now, newWork.Priority.Value);
            }
            if (!newWork.ScheduledEndDateTime.HasValue)
            {
                // If the SLA lookup returned no value, the assignment above cleared the end that
                // the start setter had copied from the start. This fallback then sets it to one
                // day after now.
                newWork.ScheduledEndDateTime = DateTime.Now.AddDays(1);
            }

            // - REQUESTOR NAME
            if (string.IsNullOrEmpty(newWork.RequestorName))
            {
                // A fresh instance has no requestor name, so it takes the session user's
                // ObjectName, or stays null when AppSession.User is null.
                newWork.RequestorName = AppSession.User?.ObjectName;
            }

            // On a fresh instance these texts start as null, so each check leaves an empty string
            // instead of null.
            if (string.IsNullOrEmpty(newWork.WorkDescription))
            {
                newWork.WorkDescription = string.Empty;
            }
            if (string.IsNullOrEmpty(newWork.WorkDescription))
            {
                newWork.WorkDescription = string.Empty;
            }
            if (string.IsNullOrEmpty(newWork.Remarks))
            {
                newWork.Remarks = string.Empty;
            }
            if (string.IsNullOrEmpty(newWork.CauseOfProblemText))
            {
                newWork.CauseOfProblemText = string.Empty;
            }
            if (string.IsNullOrEmpty(newWork.ResolutionDescription))
            {
                newWork.ResolutionDescription = string.Empty;
            }

            // Returned unsaved, with IsNew still true for whatever code stores it.
            return newWork;
        }

        #endregion
    }

    /// <summary>
    /// Holds the names that TypeOfWork.ObjectName is compared against by IsCMWork and IsPMWork. The
    /// match depends on this exact text, including spacing and brackets.
    /// </summary>
    public class WorkType
    {

        public const string CorrectiveWork = "Corrective Work (CW)";
        public const string PreventiveWork = "Preventive Work (PW)";
        public const string Fixit = "Fix-it (FI)";
    }
}
