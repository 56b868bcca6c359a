/*
 * Backs the screen for viewing and editing one service case. The constructor makes a JSON copy of
 * the passed case, so edits land on Case while OriginalCase stays as loaded. It also derives, from
 * the case's current activity name and the user's requestor flag, which fields, stars and workflow
 * buttons apply. Selection commands push modal picker pages whose callbacks write IDs back into
 * Case and raise its property notifications by hand. Workflow actions validate the copy, post it
 * to the web API under the action name and branch on the response status, closing the page on
 * success. Most commands share IsBusy as a guard against overlapping taps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Threading.Tasks;
using DralaTec.DataFramework;
using DralaTec.Extensions;
using DralaTec.Models;
using Xamarin.Forms;
using System.Net.Http;
using Newtonsoft.Json;
using DralaTec.Common;
using DralaTec.Configs;
using DralaTec.Views;
using DralaTec.Enums;
using DralaTec.Resources;

namespace DralaTec.ViewModels
{
    public class CaseDetailViewModel : ViewModelBase
    {
        #region Properties
        /// <summary>
        /// The instance the caller passed in; nothing here writes to its properties, and it serves
        /// as the baseline for the unsaved-changes check in ExecuteBackCommand.
        /// </summary>
        private OMCase originalCase;
        public OMCase OriginalCase
        {
            get { return originalCase; }
            set { SetProperty(ref originalCase, value); }
        }
        /// <summary>
        /// Working copy bound by the page; every edit, and the JSON posted in SubmitCase, come from
        /// this object rather than from OriginalCase.
        /// </summary>
        private OMCase _case;
        public OMCase Case
        {
            get { return _case; }
            set { SetProperty(ref _case, value); }
        }

        /// <summary>
        /// The editability flags narrow in steps: ProblemDetailsIsEditable also needs no works on
        /// the case, and ReportedDateTimeEditable also excludes FMSSR requestors. All are set once
        /// in the constructor through private setters, so they raise no change notification
        /// afterwards.
        /// </summary>
        public bool IsEditable { get; private set; }
        public bool ProblemDetailsIsEditable { get; private set; }
        public bool ReportedDateTimeEditable { get; private set; }
        /// <summary>
        /// Because ReportedDateTimeEditable already implies ProblemDetailsIsEditable, this OR
        /// always equals ProblemDetailsIsEditable.
        /// </summary>
        public bool LocationAndEquipmentIsEditable { get { return ReportedDateTimeEditable || ProblemDetailsIsEditable; } }
        public bool PriorityVisible { get; private set; }
        public bool ResolutionIsVisible { get; private set; }
        public bool RatingIsVisible { get; private set; }

        /// <summary>
        /// Star colours for the rating control: star n turns Gold once Case.Rating reaches n (1 to
        /// 5) and DimGray otherwise. A rating of 3 lights the first three stars, and a rating of 0
        /// leaves all five grey.
        /// </summary>
        Color ratingVeryPoorColor;
        public Color RatingVeryPoorColor
        {
            get { return ratingVeryPoorColor; }
            set { SetProperty(ref ratingVeryPoorColor, value); }
        }
        Color ratingPoorColor;
        public Color RatingPoorColor
        {
            get { return ratingPoorColor; }
            set { SetProperty(ref ratingPoorColor, value); }
        }
        Color ratingSatisfactoryColor;
        public Color RatingSatisfactoryColor
        {
            get { return ratingSatisfactoryColor; }
            set { SetProperty(ref ratingSatisfactoryColor, value); }
        }
        Color ratingGoodColor;
        public Color RatingGoodColor
        {
            get { return ratingGoodColor; }
            set { SetProperty(ref ratingGoodColor, value); }
        }
        Color ratingExcellentColor;
        public Color RatingExcellentColor
        {
            get { return ratingExcellentColor; }
            set { SetProperty(ref ratingExcellentColor, value); }
        }

        /// <summary>
        /// Workflow button visibility, fixed in the constructor from the activity name. In
        /// PendingHelpdesk both Save and Close apply, and in PendingRating both Save and
        /// SubmitRating apply.
        /// </summary>
        public bool SaveApplicable { get; private set; }
        public bool SubmitToHelpdeskApplicable { get; private set; }
        public bool CloseApplicable { get; private set; }
        public bool SubmitRatingApplicable { get; private set; }
        #endregion

        /// <summary>
        /// The serialize-then-deserialize round trip yields a separate object, so bound edits never
        /// reach the caller's case. Both copies also serialize to the same JSON at the start, which
        /// the back command relies on to detect edits.
        /// </summary>
        public CaseDetailViewModel(Page p, OMCase _case)
            : base(p)
        {
            var json = JsonConvert.SerializeObject(_case);
            OriginalCase = _case;
            Case = JsonConvert.DeserializeObject<OMCase>(json);
            // A case without an ObjectNumber is titled "New".
            Title = Case.ObjectNumber ?? "New";
            CurrentTab = "Details";
            // Recomputes the star colours whenever the copy reports a Rating change.
            // ExecuteSelectRatingCommand raises that notification explicitly after setting the
            // value.
            Case.PropertyChanged += (object sender, PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName == "Rating")
                {
                    RatingVeryPoorColor = Case.Rating >= 1 ? Color.Gold : Color.DimGray;
                    RatingPoorColor = Case.Rating >= 2 ? Color.Gold : Color.DimGray;
                    RatingSatisfactoryColor = Case.Rating >= 3 ? Color.Gold : Color.DimGray;
                    RatingGoodColor = Case.Rating >= 4 ? Color.Gold : Color.DimGray;
                    RatingExcellentColor = Case.Rating >= 5 ? Color.Gold : Color.DimGray;
                }
            };

            IsEditable = Case.CurrentActivityName.Is("Start", "PendingHelpdesk");
            // A case with works recorded (WorksCount above zero) keeps its problem details
            // read-only even while otherwise editable; a null count is treated as none.
            ProblemDetailsIsEditable = IsEditable && (Case.WorksCount == null || Case.WorksCount == 0);
            // The ?. with ?? false treats a missing session user as not a requestor, so without a
            // user the reported time is editable whenever the problem details are.
            ReportedDateTimeEditable = ProblemDetailsIsEditable && !(AppSession.User?.IsFMSSRRequestor ?? false);
            // Priority is hidden both at Start and from FMSSR requestors at any stage.
            PriorityVisible = !Case.CurrentActivityName.Is("Start") && !(AppSession.User?.IsFMSSRRequestor ?? false);
            ResolutionIsVisible = !Case.CurrentActivityName.Is("Start");
            RatingIsVisible = Case.CurrentActivityName.Is("PendingRating");
            // Initial star colours repeat the handler's logic, because the handler only fires on
            // later changes.
            RatingVeryPoorColor = Case.Rating >= 1 ? Color.Gold : Color.DimGray;
            RatingPoorColor = Case.Rating >= 2 ? Color.Gold : Color.DimGray;
            RatingSatisfactoryColor = Case.Rating >= 3 ? Color.Gold : Color.DimGray;
            RatingGoodColor = Case.Rating >= 4 ? Color.Gold : Color.DimGray;
            RatingExcellentColor = Case.Rating >= 5 ? Color.Gold : Color.DimGray;

            SaveApplicable = Case.CurrentActivityName.Is("PendingHelpdesk", "PendingRating");
            SubmitToHelpdeskApplicable = Case.CurrentActivityName.Is("Start");
            CloseApplicable = Case.CurrentActivityName.Is("PendingHelpdesk");
            SubmitRatingApplicable = Case.CurrentActivityName.Is("PendingRating");
        }

        /// <summary>
        /// Compares serialized snapshots rather than individual fields, so any property Json.NET
        /// writes counts as an edit. If the strings differ, the user must confirm before the modal
        /// is popped, and answering No leaves the page open. The conflict branch of SubmitCase also
        /// calls this, so an edited copy is asked about again there.
        /// </summary>
        public async override void ExecuteBackCommand()
        {
            var close = false;
            var originalJson = JsonConvert.SerializeObject(OriginalCase);
            var editedJson = JsonConvert.SerializeObject(Case);
            if (originalJson != editedJson)
            {
                close = await page.DisplayAlert(DisplayableResources.Confirm_Close, DisplayableResources.Unsaved_Changes_Discarded, DisplayableResources.Yes, DisplayableResources.No);
            }
            else
            {
                close = true;
            }

            if (close)
                await page.Navigation.PopModalAsync();
        }

        #region Commands
        /// <summary>
        /// Each command is created on first access and cached in its backing field, so bindings
        /// always receive the same instance.
        /// </summary>
        Command addPhotoCommand;
        public Command AddPhotoCommand
        {
            get
            {
                return addPhotoCommand ?? (addPhotoCommand = new Command(() => ExecuteAddPhotoCommand()));
            }
        }
        /// <summary>
        /// Lets the user take or choose a photo. After a one-second pause on a worker thread, the
        /// image call runs on the main thread. A non-empty returned path becomes a new attachment
        /// tied to the case's ObjectID with type "OCase", and it is opened at once in the
        /// attachment view. Errors are shown in an alert that also clears the busy flag.
        /// </summary>
        public async void ExecuteAddPhotoCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            // Cancel, or any other reply that matches neither option, falls through to the last
            // branch and just clears the busy flag.
            string action = await page.DisplayActionSheet("Action", "Cancel", null, DisplayableResources.TakePhoto, DisplayableResources.ChooseImage);

            IsBusy = true;

            if (action == DisplayableResources.TakePhoto)
            {
                await Task.Run(async () =>
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                    // The picker call is marshalled back to the main thread, while the delay
                    // before it runs on the worker.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ImageManager.TakePhoto((filePath) =>
                        {
                            // A null or empty path creates no attachment.
                            if (!string.IsNullOrEmpty(filePath))
                            {
                                var attachment = OMAttachment.CreateNewImageAttachment(filePath, Case.ObjectID, "OCase");
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    ExecuteOpenAttachmentCommand(attachment);
                                });
                            }
                        }, (errorMessage) =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                page.DisplayAlert(Errors.Error, errorMessage, DisplayableResources.Ok);
                                IsBusy = false;
                            });
                        });
                    });
                });
            }
            else if (action == DisplayableResources.ChooseImage)
            {
                await Task.Run(async () =>
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DralaTec.Common.ImageManager.SelectPhoto((filePath) =>
                        {
                            if (!string.IsNullOrEmpty(filePath))
                            {
                                var attachment = OMAttachment.CreateNewImageAttachment(filePath, Case.ObjectID, "OCase");
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    ExecuteOpenAttachmentCommand(attachment);
                                });
                            }
                        }, (errorMessage) =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                page.DisplayAlert(Errors.Error, errorMessage, DisplayableResources.Ok);
                                IsBusy = false;
                            });
                        });
                    });
                });
            }
            else
            {
                IsBusy = false;
            }
            // This is queued after the awaited Task.Run finishes, which happens once the picker
            // call has been dispatched; it does not wait for the user's choice.
            Device.BeginInvokeOnMainThread(() =>
            {
                IsBusy = false;
            });
        }

        Command<OMAttachment> viewAttachmentCommand;
        public Command<OMAttachment> ViewAttachmentCommand
        {
            get
            {
                return viewAttachmentCommand ?? (viewAttachmentCommand = new Command<OMAttachment>(ExecuteViewAttachmentCommand));
            }
        }
        /// <summary>
        /// Ignores taps while busy. ExecuteOpenAttachmentCommand has no such guard, which lets the
        /// photo flow open a new attachment while the flag is set.
        /// </summary>
        private void ExecuteViewAttachmentCommand(OMAttachment attachment)
        {
            if (IsBusy)
                return;

            ExecuteOpenAttachmentCommand(attachment);
        }
        /// <summary>
        /// Fetches the file bytes from the online service when either the bytes or the cached temp
        /// path is missing, and writes fetched bytes to the image cache to get a path. It then
        /// pushes the attachment page with the case's whole attachment list. If the bytes are still
        /// null, a "not available" alert is shown instead.
        /// </summary>
        public async void ExecuteOpenAttachmentCommand(OMAttachment attachment)
        {
            IsBusy = true;

            if (attachment == null)
                return;
            if (attachment.FileBytes == null || string.IsNullOrEmpty(attachment.TempImagePath))
            {
                attachment.FileBytes = await OnlineService.Instance.GetFilebytesAsync(attachment.ObjectID.Value);
                // The online service's authorization state goes to CheckSessionExpiry together
                // with a fresh login page right after the fetch.
                CheckSessionExpiry(OnlineService.Instance.IsAuthorized, new LoginPage());
                if (attachment.FileBytes != null)
                {
                    attachment.TempImagePath = FileManager.Instance.WriteImagesBytesToCache(attachment.Filename, attachment.FileBytes, true);
                }
            }

            if (attachment.FileBytes != null)
            {
                IsBusy = true;
                await page.Navigation.PushModalAsync(new AttachmentDetailPage(Case.Attachments, attachment));
                IsBusy = false;
            }
            else
            {
                PageManager.DisplayGlobalAlert("Error: ", "This attachment is not available.", "OK");
                IsBusy = false;
            }
        }


        Command selectLocationCommand;
        public Command SelectLocationCommand
        {
            get
            {
                return selectLocationCommand ?? (selectLocationCommand = new Command(() => ExecuteSelectLocationCommand()));
            }
        }
        /// <summary>
        /// Opens the location picker seeded with the current location. Every populator delegate
        /// reads the node's LocationType.InternalCode through ?.. For a null node or one without a
        /// type, the first delegate returns true, the second false and the fourth null. The fourth
        /// returns its list only for a Campus node.
        /// </summary>
        public void ExecuteSelectLocationCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            Device.BeginInvokeOnMainThread(async () =>
            {
                await page.Navigation.PushModalAsync(new LocationSelectorPage("Location", Case.Location, new LocationHierarchyPopulator(
                    (loc) =>
                    {
                        return loc?.LocationType?.InternalCode != "Campus";
                    },
                    (loc) =>
                    {
                        return loc?.LocationType?.InternalCode != null;
                    },
                    (loc) =>
                    {
                        return new List<string>() { "Leasable Unit", "Zone" };
                    },
                    (loc) =>
                    {
                        if (loc?.LocationType?.InternalCode != "Campus")
                            return null;
                        return new List<string>() { "Building", "Carpark", "Road" };
                    },
                    (loc) =>
                    {
                        return new List<string>() { "Campus", "Zone" };
                    }), (id, latitude, longitude) =>
                    {
                        // Equipment is cleared when the picked location differs from the current
                        // one or none was picked; choosing equipment sets the location from it, so
                        // the two stay consistent. Re-picking the same non-null id keeps the
                        // equipment.
                        if (Case.LocationID != id || id == null)
                        {
                            Case.EquipmentID = null;
                            // The notification names are the navigation properties Equipment and
                            // Location, not the ID fields that were set.
                            Case.NotifyPropertyChanged("Equipment");
                        }
                        Case.LocationID = id;
                        Case.NotifyPropertyChanged("Location");
                        Case.Latitude = latitude;
                        Case.Longitude = longitude;
                    }, "OCase", selectLogical: false, selectPhysical: true, suggestionEnabled: true));

                // Cleared once the picker page has been pushed, not when it closes; the selection
                // arrives later through the callback.
                IsBusy = false;
            });
        }


        Command selectEquipmentCommand;
        public Command SelectEquipmentCommand
        {
            get
            {
                return selectEquipmentCommand ?? (selectEquipmentCommand = new Command(() => ExecuteSelectEquipmentCommand()));
            }
        }
        public void ExecuteSelectEquipmentCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            Device.BeginInvokeOnMainThread(async () =>
            {
                // With no current equipment the picker receives null as its starting node;
                // otherwise the equipment's name, path, IDs and physical flag are copied into a
                // HierarchicalObject.
                HierarchicalObject currentEquipment = null;
                if (Case.Equipment != null)
                {
                    currentEquipment = new HierarchicalObject();
                    currentEquipment.DisplayName = Case.Equipment.ObjectName;
                    currentEquipment.Path = Case.Equipment.FullPath;
                    currentEquipment.ObjectID = Case.Equipment.ObjectID;
                    currentEquipment.ParentID = Case.Equipment.ParentID;
                    currentEquipment.IsPhysical = Case.Equipment.IsPhysicalEquipment;
                }
                await page.Navigation.PushModalAsync(new HierarchySelectorPage("Equipment", EquipmentHierarchyPopulator.Instance, currentEquipment, null, (id) =>
                    {
                        Case.EquipmentID = id;
                        Case.NotifyPropertyChanged("Equipment");
                        // Location is overwritten from the equipment read back through
                        // Case.Equipment after EquipmentID changes. If that is null, LocationID
                        // becomes null too.
                        Case.LocationID = Case.Equipment?.LocationID;
                        Case.NotifyPropertyChanged("Location");
                    }, "OCase", selectLogical: false, selectPhysical: true));

                IsBusy = false;
            });
        }


        Command selectCaseTypeCommand;
        public Command SelectCaseTypeCommand
        {
            get
            {
                return selectCaseTypeCommand ?? (selectCaseTypeCommand = new Command(() => ExecuteSelectCaseTypeCommand()));
            }
        }
        public void ExecuteSelectCaseTypeCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            Device.BeginInvokeOnMainThread(async () =>
            {
                // The offline list is built with the current CaseTypeID. A picked item that is not
                // an OMCode, or no item, sets the ID to null through as and ?..
                await page.Navigation.PushModalAsync(new ListSelectorPage("Case Type", OfflineService.Instance.GetCaseTypes(Case.CaseTypeID), (obj) =>
                {
                    var caseType = obj as OMCode;
                    Case.CaseTypeID = caseType?.ObjectID;
                    Case.NotifyPropertyChanged("CaseType");
                }, Application.Current.Resources["ObjectSelectionTemplate"] as DataTemplate));
                IsBusy = false;
            });
        }


        Command selectCaseCategoryCommand;
        public Command SelectCaseCategoryCommand
        {
            get
            {
                return selectCaseCategoryCommand ?? (selectCaseCategoryCommand = new Command(() => ExecuteSelectCaseCategoryCommand()));
            }
        }
        public void ExecuteSelectCaseCategoryCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Same pattern as case type: the current CaseCategoryID is passed in, and a
                // non-OMCode pick clears the ID.
                await page.Navigation.PushModalAsync(new ListSelectorPage("Case Category", OfflineService.Instance.GetCaseCategories(Case.CaseCategoryID), (obj) =>
                {
                    var caseCategory = obj as OMCode;
                    Case.CaseCategoryID = caseCategory?.ObjectID;
                    Case.NotifyPropertyChanged("CaseCategory");
                }, Application.Current.Resources["ObjectSelectionTemplate"] as DataTemplate));
                IsBusy = false;
            });
        }


        Command selectPriorityCommand;
        public Command SelectPriorityCommand
        {
            get
            {
                return selectPriorityCommand ?? (selectPriorityCommand = new Command(() => ExecuteSelectPriorityCommand()));
            }
        }
        public void ExecuteSelectPriorityCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Priorities are listed as text and mapped back to a value by CasePriority. Both
                // Priority and PriorityText are notified so bindings to either refresh.
                await page.Navigation.PushModalAsync(new ListSelectorPage("Priority", CasePriority.GetAllPriorityText(), (obj) =>
                {
                    var priority = obj as String;
                    Case.Priority = CasePriority.GetPriorityFromText(priority);
                    Case.NotifyPropertyChanged("Priority");
                    Case.NotifyPropertyChanged("PriorityText");
                }, Application.Current.Resources["StringSelectionTemplate"] as DataTemplate));
                IsBusy = false;
            });
        }


        Command selectVendorCommand;
        public Command SelectVendorCommand
        {
            get
            {
                return selectVendorCommand ?? (selectVendorCommand = new Command(() => ExecuteSelectVendorCommand()));
            }
        }
        public void ExecuteSelectVendorCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            Device.BeginInvokeOnMainThread(async () =>
            {
                // The current VendorID is passed to the offline lookup; a pick that is not an
                // OMVendor clears the vendor.
                await page.Navigation.PushModalAsync(new ListSelectorPage("Vendor", OfflineService.Instance.GetVendors(Case.VendorID), (obj) =>
                {
                    var vendor = obj as OMVendor;
                    Case.VendorID = vendor?.ObjectID;
                    Case.NotifyPropertyChanged("Vendor");
                }, Application.Current.Resources["ObjectSelectionTemplate"] as DataTemplate));
                IsBusy = false;
            });
        }


        Command<string> selectRatingCommand;
        public Command<string> SelectRatingCommand
        {
            get
            {
                return selectRatingCommand ?? (selectRatingCommand = new Command<string>(ExecuteSelectRatingCommand));
            }
        }
        /// <summary>
        /// The parameter arrives as a string from the view. For "4", Convert.ToInt32 gives 4, and
        /// the explicit Rating notification makes the constructor's handler light stars 1 to 4. A
        /// null parameter becomes 0 and greys every star, while a non-numeric one throws
        /// FormatException. There is no busy check here.
        /// </summary>
        public void ExecuteSelectRatingCommand(string rating)
        {
            Case.Rating = Convert.ToInt32(rating);
            Case.NotifyPropertyChanged("Rating");
        }


        Command<string> workflowActionCommand;
        public Command<string> WorkflowActionCommand
        {
            get
            {
                return workflowActionCommand ?? (workflowActionCommand = new Command<string>(ExecuteWorkflowActionCommand));
            }
        }
        /// <summary>
        /// The action string is also the API route segment in SubmitCase; for example, "Save" posts
        /// to api/Case/Save. Validation errors are all shown in one alert and release the busy
        /// flag. Otherwise the flag stays set and SubmitCase starts on a worker thread.
        /// </summary>
        public async void ExecuteWorkflowActionCommand(string action)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            var errorMessage = ValidateCase(action);
            if (!String.IsNullOrEmpty(errorMessage))
            {
                IsBusy = true;
                await page.DisplayAlert(Errors.Error, errorMessage, DisplayableResources.Ok);
                IsBusy = false;
                return;
            }

            IsBusy = true;
            await Task.Run(() =>
            {
                SubmitCase(action);
            });
        }
        #endregion

        public override void ExecuteSetCurrentTabCommand(string currentTab)
        {
            CurrentTab = currentTab;
        }

        /// <summary>
        /// Posts the whole working copy as UTF-8 JSON to WebAPIUrl + "api/Case/" + action, so
        /// WebAPIUrl has to end with a slash. Every UI step below is marshalled to the main thread
        /// because this runs inside Task.Run. The success and unauthorized branches leave IsBusy
        /// set; the success branch closes the page.
        /// </summary>
        private async void SubmitCase(string action)
        {
            IsBusy = true;

            var url = AppConfig.WebAPIUrl + "api/Case/" + action;
            var content = new StringContent(JsonConvert.SerializeObject(Case), System.Text.Encoding.UTF8, "application/json");
            // A request that fails (no network, a timeout) has shown the unknown error.
            var (response, responseContent) = await PostWorkflowAction(url, content);
            if (response == null) return;

            if (response.IsSuccessStatusCode)
            {
                var resultCase = JsonConvert.DeserializeObject<OMCase>(responseContent);
                var msg = new StringBuilder("Your Service Request is submitted successfully.");
                // The reference number comes from the case the server returned, and it is added
                // only when the local copy is new.
                if (Case.IsNew && resultCase != null)
                {
                    msg.AppendLine().Append("Reference Number: " + resultCase.ObjectNumber);
                }
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await page.DisplayAlert(DisplayableResources.Success, msg.ToString(), DisplayableResources.Ok);
                    // Only the Save action refreshes the case manager's copy by ObjectID before
                    // the page is popped.
                    if (action == "Save")
                    {
                        await CaseManager.Instance.UpdateObject(Case.ObjectID.Value);
                    }
                    await page.Navigation.PopModalAsync();
                });
            }
            else if(response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                // An unauthorized response passes false as the authorization state, the same check
                // used after an attachment fetch.
                CheckSessionExpiry(false, new LoginPage());
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Conflict)
            {
                // A 409 is reported as the object having been modified. Choosing Refresh runs the
                // back command, which closes the page, asking first if there are local edits.
                // Cancel keeps the page open with the edits intact.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (await page.DisplayAlert(Errors.Error, $"{Errors.ObjectModified} {DisplayableResources.Confirm_RefreshObject}", DisplayableResources.Refresh, DisplayableResources.Cancel))
                    {
                        ExecuteBackCommand();
                    }
                    IsBusy = false;
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // For other failures the response body is read as JSON with a Message field,
                    // and that message is shown to the user; an empty or non-JSON body shows the
                    // unknown error.
                    await page.DisplayAlert(Errors.Error, ErrorMessage(responseContent), DisplayableResources.Ok);
                    IsBusy = false;
                });
            }
        }

        /// <summary>
        /// Collects every failing field, one line each, instead of stopping at the first, so the
        /// alert lists them all; an empty string means the case is valid. Requestor name, reported
        /// time, location, priority and problem description are required.
        /// </summary>
        private string ValidateCase(String workflowAction)
        {
            var validatorMessage = new StringBuilder();
            if (string.IsNullOrEmpty(Case.RequestorName))
            {
                validatorMessage.AppendLine($"{String.Format(Errors.Field_IsRequired, "Requestor Name")}");
            }
            if (!Case.ReportedDateTime.HasValue)
            {
                validatorMessage.AppendLine($"{String.Format(Errors.Field_IsRequired, "Reported Date Time")}");
            }
            if (Case.LocationID == null)
            {
                validatorMessage.AppendLine($"{String.Format(Errors.Field_IsRequired, "Location")}");
            }
            if (Case.Priority == null)
            {
                validatorMessage.AppendLine($"{String.Format(Errors.Field_IsRequired, "Priority")}");
            }
            if (string.IsNullOrEmpty(Case.ProblemDescription))
            {
                validatorMessage.AppendLine($"{String.Format(Errors.Field_IsRequired, "Problem Description")}");
            }
            // Remarks may be absent, but 256 characters or more adds a length error. The empty
            // check comes first so Length is never read on null.
            if (!string.IsNullOrEmpty(Case.RatingRemarks) && Case.RatingRemarks.Length > 255)
            {
                validatorMessage.AppendLine($"{String.Format(Errors.Field_LengthLessThanEqual, "Remarks", "255")}");
            }

            return validatorMessage.ToString();
        }
    }
}
