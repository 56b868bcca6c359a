/*
 * Drives a multi-step case request form shown as pages of a CarouselPage. The form edits a JSON
 * copy of the incoming case, moves between pages with per-page checks, attaches photos, picks a
 * location, and posts the case to the web API for a workflow action. UpdateTitle recomputes the
 * step title and the paired flags the views bind to, and it runs after each swipe. Most commands
 * check the shared IsBusy first and return, so a second tap is ignored while a dialog, navigation
 * or request is running. The page given to the constructor must be a CarouselPage, because the
 * paging methods cast it and use its Children.
 */
using DralaTec.Common;
using DralaTec.Configs;
using DralaTec.DataFramework;
using DralaTec.Extensions;
using DralaTec.Models;
using DralaTec.Resources;
using DralaTec.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DralaTec.ViewModels
{
    public class CaseRequestViewModel : ViewModelBase
    {
        #region Constructors
        public CaseRequestViewModel(Page p, OMCase _case) : base(p)
        {
            // Round-tripping through JSON makes Case a separate copy, so edits on the form leave
            // OriginalCase as it arrived; ExecuteBackCommand later compares the two serializations
            // to find unsaved changes.
            var strCase = JsonConvert.SerializeObject(_case);
            this.OriginalCase = _case;
            this.Case = JsonConvert.DeserializeObject<OMCase>(strCase);
            this.Case.PropertyChanged += (sender, e) =>
            {

            };
            // The workflow buttons follow CaseDetailViewModel's rules; a new request is at "Start", so
            // only SubmitToHelpdesk applies.
            SaveApplicable = Case.CurrentActivityName.Is("PendingHelpdesk", "PendingRating");
            SubmitToHelpdeskApplicable = Case.CurrentActivityName.Is("Start");
            CloseApplicable = Case.CurrentActivityName.Is("PendingHelpdesk");
            // Sets the first title and the flags, for example "Step: 1 of 4" when the carousel
            // opens on the first of four pages.
            UpdateTitle();
        }
        #endregion

        #region Variables
        /// <summary>
        /// Snapshot of the case as passed in, used only for the unsaved-changes comparison.
        /// </summary>
        OMCase originalCase;
        /// <summary>
        /// Working copy that every edit, attachment and location choice goes to, and that is posted
        /// to the API.
        /// </summary>
        OMCase _case;
        /// <summary>
        /// Backing fields for paired flags; UpdateTitle always sets each pair to opposite values,
        /// so a view can bind to either sense.
        /// </summary>
        bool locationIsNull = false;
        bool locationNotNull = false;
        bool problemDescriptionIsNull = false;
        bool problemDescriptionNotNull = false;
        /// <summary>
        /// Holds the attachment count text built in UpdateTitle, such as "(3)".
        /// </summary>
        string numOfAttachments = "";

        /// <summary>
        /// Each command is created on first access and then reused, so bindings keep the same
        /// instance.
        /// </summary>
        Command swipeLeftCommand;
        Command swipeRightCommand;
        Command addPhotoCommand;
        Command<OMAttachment> viewAttachmentCommand;
        Command selectLocationCommand;
        Command<string> workflowActionCommand;
        #endregion

        #region Properties

        #region Private Properties
        /// <summary>
        /// Recomputes the title and the five derived values from Case. Editing Case does not raise
        /// these values, so they keep their old state until the next call. For example, with the
        /// current page at index 2 of 5 children, the title is "Step: 3 of 5". A LocationID without
        /// a value gives LocationIsNull true and LocationNotNull false, and two attachments give
        /// "(2)".
        /// </summary>
        public void UpdateTitle()
        {
            // The as cast yields null for any other page type, and the next line would then throw
            // a NullReferenceException.
            var carouselPage = page as CarouselPage;
            int currentPageIndex = carouselPage.Children.IndexOf(carouselPage.CurrentPage);
            int total = carouselPage.Children.Count();
            this.Title = string.Format("Step: {0} of {1}", currentPageIndex + 1, total);
            LocationIsNull = !Case.LocationID.HasValue;
            LocationNotNull = !LocationIsNull;
            ProblemDescriptionIsNull = string.IsNullOrEmpty(Case.ProblemDescription);
            ProblemDescriptionNotNull = !ProblemDescriptionIsNull;
            // Case.Attachments must be non-null here, or Count throws.
            NumOfAttachments = string.Format("({0})", Case.Attachments.Count);
        }
        #endregion

        #region Bindable Properties
        public OMCase OriginalCase
        {
            get { return originalCase; }
            set
            {
                SetProperty(ref originalCase, value);
            }
        }

        public OMCase Case
        {
            get { return _case; }
            set { SetProperty(ref _case, value); }
        }

        /// <summary>
        /// Forwards to Case. The getter gives null when Case is null, but the setter would throw.
        /// It raises only its own name; the ProblemDescriptionIsNull pair waits for UpdateTitle.
        /// </summary>
        public string ProblemDescription
        {
            get { return Case?.ProblemDescription; }
            set { Case.ProblemDescription = value; OnPropertyChanged(nameof(ProblemDescription)); }
        }

        public bool LocationIsNull
        {
            get { return locationIsNull; }
            set { locationIsNull = value; OnPropertyChanged(nameof(LocationIsNull)); }
        }

        public bool LocationNotNull
        {
            get { return locationNotNull; }
            set { locationNotNull = value; OnPropertyChanged(nameof(LocationNotNull)); }
        }

        public bool ProblemDescriptionIsNull
        {
            get { return problemDescriptionIsNull; }
            set { problemDescriptionIsNull = value; OnPropertyChanged(nameof(ProblemDescriptionIsNull)); }
        }

        public bool ProblemDescriptionNotNull
        {
            get { return problemDescriptionNotNull; }
            set { problemDescriptionNotNull = value; OnPropertyChanged(nameof(ProblemDescriptionNotNull)); }
        }

        public string NumOfAttachments
        {
            get { return numOfAttachments; }
            set { numOfAttachments = value; OnPropertyChanged(nameof(NumOfAttachments)); }
        }

        /// <summary>
        /// Computed with no setter, so it has no change notification of its own; the photo paths
        /// raise it by name after adding. A null Case or Attachments makes the lifted comparison
        /// false.
        /// </summary>
        public bool IsAttachmentNotEmpty
        {
            get { return Case?.Attachments?.Count > 0; }
        }
        #endregion

        #region Status Transition Properties
        /// <summary>
        /// These three are set once in the constructor from CurrentActivityName and raise no change
        /// notification, so they stay fixed for the life of this view model.
        /// </summary>
        public bool SaveApplicable
        {
            get;
            private set;
        }

        public bool SubmitToHelpdeskApplicable
        {
            get;
            private set;
        }

        public bool CloseApplicable
        {
            get;
            private set;
        }
        #endregion
        #endregion

        #region Commands
        /// <summary>
        /// On any page after the first, this steps back one page. On the first page, it closes the
        /// modal form. It asks for confirmation only when Case serializes differently from
        /// OriginalCase.
        /// </summary>
        public override async void ExecuteBackCommand()
        {
            var carouselPage = page as CarouselPage;
            int currentPageIndex = carouselPage.Children.IndexOf(carouselPage.CurrentPage);
            if (currentPageIndex > 0)
            {
                carouselPage.CurrentPage = carouselPage.Children[currentPageIndex - 1];
            }
            else
            {
                var orgCaseStr = JsonConvert.SerializeObject(OriginalCase);
                var currCaseStr = JsonConvert.SerializeObject(Case);
                // Equal strings skip the prompt; otherwise the result is true only when the user
                // picks Yes.
                var res = (orgCaseStr == currCaseStr) ? true : await page.DisplayAlert(DisplayableResources.Confirm_Close, DisplayableResources.Unsaved_Changes_Discarded, DisplayableResources.Yes, DisplayableResources.No);
                if (res)
                {
                    await page.Navigation.PopModalAsync();
                }
            }
        }

        public Command SwipeLeftCommand
        {
            get
            {
                return swipeLeftCommand ?? (swipeLeftCommand = new Command(() => ExecuteSwipeLeftCommand()));
            }
        }

        /// <summary>
        /// On index 0 the page stays where it is. Going back needs no validation.
        /// </summary>
        public void ExecuteSwipeLeftCommand()
        {
            var carouselPage = page as CarouselPage;
            int currentPageIndex = carouselPage.Children.IndexOf(carouselPage.CurrentPage);
            if (currentPageIndex > 0)
            {
                carouselPage.CurrentPage = carouselPage.Children[currentPageIndex - 1];
            }
            UpdateTitle();
        }

        public Command SwipeRightCommand
        {
            get
            {
                return swipeRightCommand ?? (swipeRightCommand = new Command(() => ExecuteSwipeRightCommand()));
            }
        }

        /// <summary>
        /// Moving forward is gated by ValidateSwipeRight for the current page. On failure, the
        /// method returns before the title refresh and the page stays put. On the last page,
        /// validation still runs but there is nowhere to move.
        /// </summary>
        public void ExecuteSwipeRightCommand()
        {
            var carouselPage = page as CarouselPage;
            int currentPageIndex = carouselPage.Children.IndexOf(carouselPage.CurrentPage);
            var swipeRightSuccessful = ValidateSwipeRight(currentPageIndex);
            if (!swipeRightSuccessful)
            {
                return;
            }
            // Count() - 1 is the last index; with 4 children, index 3 does not advance.
            if (currentPageIndex < (carouselPage.Children.Count() - 1))
            {
                carouselPage.CurrentPage = carouselPage.Children[currentPageIndex + 1];
            }
            UpdateTitle();
        }

        /// <summary>
        /// Passes false, so a new photo is appended to Case.Attachments instead of opening the
        /// detail page.
        /// </summary>
        public Command AddPhotoCommand
        {
            get
            { return addPhotoCommand ?? (addPhotoCommand = new Command(() => ExecuteAddPhotoCommand(false))); }
        }

        /// <summary>
        /// Shows an action sheet, then hands the camera or the gallery to ImageManager with a
        /// success callback and an error callback. A returned file path becomes a new OMAttachment
        /// linked to Case.ObjectID with "OCase", and it goes through ExecuteOpenAttachmentCommand.
        /// Cancel, or dismissing the sheet, falls through to the last branch.
        /// </summary>
        public async void ExecuteAddPhotoCommand(bool? showViewAttachmentPage = null)
        {

            if (IsBusy)
            {
                return;
            }
            IsBusy = true;

            var action = await page.DisplayActionSheet("Action", "Cancel", null, DisplayableResources.TakePhoto, DisplayableResources.ChooseImage);
            IsBusy = true;
            if (action == DisplayableResources.TakePhoto)
            {
                // The one-second wait runs on a pool thread, and the picker is then started back
                // on the main thread.
                await Task.Run(async () =>
                {
                    await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(1)); // Added to give time to close Dialog

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ImageManager.TakePhoto((filePath) =>
                        {
                            if (!String.IsNullOrEmpty(filePath))
                            {
                                var mAttachment = OMAttachment.CreateNewImageAttachment(filePath, Case.ObjectID, "OCase");

                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // Passes the caller's flag: false from AddPhotoCommand appends
                                    // the photo, while the default null would open the detail
                                    // page. The gallery branch always passes false.
                                    ExecuteOpenAttachmentCommand(mAttachment, showViewAttachmentPage);
                                    OnPropertyChanged(nameof(IsAttachmentNotEmpty));
                                });
                            }
                        },
                         (errorMessage) =>
                         {
                             // A picker error is shown in an alert on the main thread, and IsBusy
                             // is cleared there.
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
                    await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(1)); // Added to give time to close Dialog

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ImageManager.SelectPhoto((filePath) =>
                        {
                            if (!String.IsNullOrEmpty(filePath))
                            {
                                var mAttachment = OMAttachment.CreateNewImageAttachment(filePath, Case.ObjectID, "OCase");

                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    ExecuteOpenAttachmentCommand(mAttachment, false);
                                    OnPropertyChanged(nameof(IsAttachmentNotEmpty));
                                });
                            }
                        },
                         (errorMessage) =>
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
            // Task.Run completes once the delay has passed and the picker call has been posted.
            // IsBusy is therefore cleared about when the picker opens, not after a photo comes
            // back.
            Device.BeginInvokeOnMainThread(() =>
            {
                IsBusy = false;
            });
        }

        public Command<OMAttachment> ViewAttachmentCommand
        {
            get
            {
                return viewAttachmentCommand ?? (viewAttachmentCommand = new Command<OMAttachment>((attachment) => ExecuteViewAttachmentCommand(attachment)));
            }
        }

        /// <summary>
        /// Passes no flag, so showViewAttachmentPage is null and the attachment opens in
        /// AttachmentDetailPage.
        /// </summary>
        void ExecuteViewAttachmentCommand(OMAttachment attachment)
        {
            if (IsBusy)
            {
                return;
            }
            ExecuteOpenAttachmentCommand(attachment);
        }

        /// <summary>
        /// Makes sure the attachment has bytes and a cached file. It then either opens
        /// AttachmentDetailPage over the case's attachment list (flag null or true) or appends the
        /// attachment to Case.Attachments (flag false). If no bytes could be obtained, a global
        /// alert is shown.
        /// </summary>
        public async void ExecuteOpenAttachmentCommand(OMAttachment attachment, bool? showViewAttachmentPage = null)
        {

            IsBusy = true;
            if (attachment == null)
            {
                return;
            }
            // Missing bytes or a missing temp path both trigger a fetch by ObjectID; the cache
            // file is written only when bytes came back.
            if (attachment.FileBytes == null || string.IsNullOrEmpty(attachment.TempImagePath))
            {
                attachment.FileBytes = await OnlineService.Instance.GetFilebytesAsync((Guid)attachment.ObjectID);

                CheckSessionExpiry(OnlineService.Instance.IsAuthorized, new LoginPage());

                if (attachment.FileBytes != null)
                    attachment.TempImagePath = FileManager.Instance.WriteImagesBytesToCache(attachment.Filename, attachment.FileBytes, true);
            }
            if (attachment.FileBytes != null)
            {
                IsBusy = true;
                // != false matches both null and true, so only an explicit false adds the
                // attachment instead of viewing it.
                if (showViewAttachmentPage != false)
                {
                    await page.Navigation.PushModalAsync(new AttachmentDetailPage(Case.Attachments, attachment));
                }
                else
                {
                    Case.Attachments.Add(attachment);
                }
                IsBusy = false;
            }
            else
            {
                PageManager.DisplayGlobalAlert("Error: ", "This attachment is not available.", "OK");
                IsBusy = false;
            }
        }

        public Command SelectLocationCommand
        {
            get
            {
                return selectLocationCommand ?? (selectLocationCommand = new Command(() => ExecuteSelectLocationCommand()));
            }
        }

        /// <summary>
        /// Opens a LocationSelectorPage modal seeded with the current Case.Location. Its callback
        /// writes the chosen id and coordinates into Case. IsBusy is cleared once the push
        /// completes, not when the selector closes.
        /// </summary>
        public void ExecuteSelectLocationCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            Device.BeginInvokeOnMainThread(async () =>
            {
                await page.Navigation.PushModalAsync(new LocationSelectorPage("Location", Case.Location, new LocationHierarchyPopulator(
                    (loc => loc?.LocationType?.InternalCode != "Campus"),
                    (loc => loc?.LocationType?.InternalCode != null),
                    (loc => new List<string>() { "Leasable Unit", "Zone" }),
                    (loc => loc?.LocationType?.InternalCode == "Campus" ? new List<string>() { "Building", "Carpark", "Road" } : null),
                    (loc => new List<string>() { "Campus", "Zone" })
                ),
                    (id, latitude, longitude) =>
                    {
                        Case.LocationID = id;
                        // Asks Case to notify a change of Location after setting the id, so
                        // bindings on the location refresh. LocationIsNull and LocationNotNull
                        // change only on the next UpdateTitle.
                        Case.NotifyPropertyChanged("Location");
                        Case.Latitude = latitude;
                        Case.Longitude = longitude;
                    },
                    "OCase", false, true, true));
                IsBusy = false;
            });

        }

        public Command<string> WorkflowActionCommand
        {
            get
            {
                return workflowActionCommand ?? (workflowActionCommand = new Command<string>((action) => ExecuteWorkflowActionCommand(action)));
            }
        }

        /// <summary>
        /// Ignored while busy. It validates the whole case first and shows any messages, one field
        /// per line. Otherwise it runs SubmitCase on a pool thread.
        /// </summary>
        public async void ExecuteWorkflowActionCommand(string action)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            var validationMsg = ValidateCase(action);
            if (!string.IsNullOrEmpty(validationMsg))
            {
                IsBusy = true;
                await page.DisplayAlert(Errors.Error, validationMsg, DisplayableResources.Ok);
                IsBusy = false;
                return;
            }
            IsBusy = true;
            await Task.Run(() => SubmitCase(action));
        }

        public override void ExecuteSetCurrentTabCommand(string currentTab)
        {
            CurrentTab = currentTab;
        }

        /// <summary>
        /// Posts Case as UTF-8 JSON to the workflow endpoint and reacts by status code. For
        /// example, action "SubmitToHelpdesk" gives AppConfig.WebAPIUrl +
        /// "api/Case/SubmitToHelpdesk". Success shows a confirmation and closes the modal. 401 goes
        /// to the session-expiry handling with a LoginPage. 409 offers a refresh, and any other
        /// status shows an error.
        /// </summary>
        private async void SubmitCase(string action)
        {
            IsBusy = true;
            string urlPath = AppConfig.WebAPIUrl + "api/Case/" + action;
            var content = new StringContent(JsonConvert.SerializeObject(Case), Encoding.UTF8, "application/json");
            // A request that fails (no network, a timeout) has shown the unknown error.
            var (response, responseContent) = await PostWorkflowAction(urlPath, content);
            if (response == null) return;

            if (response.IsSuccessStatusCode)
            {
                var respOMCase = JsonConvert.DeserializeObject<OMCase>(responseContent);
                StringBuilder msg = new StringBuilder("Your Service Request is submitted successfully.");
                // The reference number is added only for a case the app created, using the
                // ObjectNumber from the case the server returned.
                if (Case.IsNew && respOMCase != null)
                {
                    // The reference number goes on a line of its own.
                    msg.AppendLine().Append("Reference Number: " + respOMCase.ObjectNumber);
                }

                // The alert and PopModalAsync are posted to the main thread because this method
                // runs on a pool thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await page.DisplayAlert(DisplayableResources.Success, msg.ToString(), DisplayableResources.Ok);
                    await page.Navigation.PopModalAsync();
                });
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                CheckSessionExpiry(false, new LoginPage());
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Conflict)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Choosing Refresh runs ExecuteBackCommand. That steps back one page, or on
                    // the first page offers to close the form.
                    if (await page.DisplayAlert(Errors.Error, Errors.ObjectModified + " " + DisplayableResources.Confirm_RefreshObject, DisplayableResources.Refresh, DisplayableResources.Cancel))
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
                    // Other failures expect an error body with a Message field to show to the
                    // user; an empty or non-JSON body shows the unknown error.
                    await page.DisplayAlert(Errors.Error, ErrorMessage(responseContent), DisplayableResources.Ok);
                    IsBusy = false;
                });
            }
        }

        /// <summary>
        /// Collects one required-field line for each missing value, in this order: requestor name,
        /// reported time, location, priority, problem description. An empty result means the case
        /// is valid. With only Priority and ProblemDescription missing, for example, two lines come
        /// back. AppendLine ends each message with a newline.
        /// </summary>
        private string ValidateCase(string workflowAction)
        {

            StringBuilder sbValidationMessage = new StringBuilder();
            if (string.IsNullOrEmpty(Case.RequestorName))
            {
                sbValidationMessage.AppendLine(string.Format(Errors.Field_IsRequired, "Requestor Name"));
            }
            if (Case.ReportedDateTime == null)
            {
                sbValidationMessage.AppendLine(string.Format(Errors.Field_IsRequired, "Reported Date Time"));
            }
            if (Case.LocationID == null)
            {
                sbValidationMessage.AppendLine(string.Format(Errors.Field_IsRequired, "Location"));
            }
            if (Case.Priority == null)
            {
                sbValidationMessage.AppendLine(string.Format(Errors.Field_IsRequired, "Priority"));
            }
            if (string.IsNullOrEmpty(Case.ProblemDescription))
            {
                sbValidationMessage.AppendLine(string.Format(Errors.Field_IsRequired, "Problem Description"));
            }


            return sbValidationMessage.ToString();
        }

        /// <summary>
        /// Checks only the field the current page fills: index 1 needs a Location and index 2 needs
        /// a Problem Description, while any other index passes. On index 1 with LocationID null, an
        /// alert is shown and false keeps ExecuteSwipeRightCommand on that page.
        /// </summary>
        public bool ValidateSwipeRight(int currentPageIndex)
        {
            StringBuilder sbValidationMessage = new StringBuilder();
            if (currentPageIndex == 1)
            {
                if (Case.LocationID == null)
                {
                    sbValidationMessage.AppendLine(string.Format(Errors.Field_IsRequired, "Location"));
                }
            }
            else if (currentPageIndex == 2)
            {
                if (string.IsNullOrEmpty(Case.ProblemDescription))
                {
                    sbValidationMessage.AppendLine(string.Format(Errors.Field_IsRequired, "Problem Description"));
                }
            }
            if (!string.IsNullOrEmpty(sbValidationMessage.ToString()))
            {
                // The alert is not awaited, so false is returned while the dialog is still open.
                page.DisplayAlert(Errors.Error, sbValidationMessage.ToString(), DisplayableResources.Ok);
                return false;
            }

            return true;

        }

        #endregion
    }
}
