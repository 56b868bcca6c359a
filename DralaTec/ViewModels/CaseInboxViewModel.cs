/*
 * Keeps a list of service-request cases for one workflow-state tab, or for all states, and opens
 * pages for case details and new requests. The cases live in a collection held by the CaseManager
 * singleton. A search or a tab switch clears that collection and loads the first page. Load-more
 * fetches cases older than the oldest one listed, and refresh fetches cases relative to the first
 * refresh time. Each download callback raises the Cases change on the main thread and clears the
 * IsLoading or IsBusy flag that guards against overlapping requests.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using DralaTec.Common;
using DralaTec.DataFramework;
using DralaTec.Models;
using DralaTec.Resources;
using DralaTec.Views;


using Xamarin.Forms;

namespace DralaTec.ViewModels
{
    public class CaseInboxViewModel : ViewModelBase
    {
        #region constructor
        /// <summary>
        /// A null or empty currentState means every state and titles the page "All"; otherwise the
        /// title uses the WorkflowState resource text for that state.
        /// </summary>
        public CaseInboxViewModel(Page p, string currentState = null)
            : base(p)
        {
            // CurrentTab holds an empty string rather than null, and later refreshes and loads
            // pass it as the state.
            CurrentTab = currentState ?? "";

            // With no session user, AllowCreate is false.
            AllowCreate = AppSession.User?.HasCreateAccess("OCase") ?? false;

            NumOfCasesToLoad = 10;

            if (!string.IsNullOrEmpty(currentState))
            {
                p.Title = "Service Request: " + WorkflowState.ResourceManager.GetString(currentState);
            }
            else
            {
                p.Title = "Service Request: All";
            }

            // The first page loads with a null keyword as soon as the view model is built.
            ExecuteSearchCommand(null);
        }
        #endregion


        #region properties

        /// <summary>
        /// Cases reads and writes CaseManager.Instance.Cases, so the list lives in the singleton
        /// rather than in this instance.
        /// </summary>
        public ObservableCollection<OMCase> Cases
        {
            get { return CaseManager.Instance.Cases; }
            set { CaseManager.Instance.Cases = value; }
        }

        private OMCase selectedCase;
        public OMCase SelectedCase
        {
            get { return selectedCase; }
            set
            {
                // Setting null only stores the value; a non-null case also opens its detail page.
                SetProperty(ref selectedCase, value);

                if (selectedCase == null) return;

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await page.Navigation.PushModalAsync(new CaseDetailPage(value));

                    // Resetting to null after the modal push lets the same row be tapped again;
                    // the nested set returns early at the null check.
                    SelectedCase = null;
                });
            }
        }


        public bool AllowCreate { get; private set; }

        /// <summary>
        /// NumOfCasesToLoad is sent as the page size by load-more, which defaults it to 10; refresh
        /// passes no limit.
        /// </summary>
        public int NumOfCasesToLoad { get; set; }

        /// <summary>
        /// This is set on the first refresh only and is then reused as the cutoff, with loadToOlder
        /// false.
        /// </summary>
        public DateTime? LastRefreshDateTime { get; set; }

        public bool IsLoading { get; set; }

        public string Keyword { get; set; }

        #endregion

        #region commands
        private Command<string> searchCommand;
        public Command<string> SearchCommand
        {
            get { return searchCommand ?? (searchCommand = new Command<string>(ExecuteSearchCommand)); }
        }

        /// <summary>
        /// A new search drops every listed case before loading, so the first page reflects only the
        /// new keyword.
        /// </summary>
        public void ExecuteSearchCommand(string keyword)
        {
            Keyword = keyword;

            CaseManager.Instance.ClearCases();

            ExecuteLoadMoreCommand(CurrentTab);
        }

        private Command clearSearchCommand;
        public Command ClearSearchCommand
        {
            get { return clearSearchCommand ?? (clearSearchCommand = new Command(() => ExecuteClearSearchCommand())); }
        }
        private void ExecuteClearSearchCommand()
        {
            // Clearing reruns the search with an empty keyword.
            ExecuteSearchCommand(string.Empty);
        }


        private Command refreshCommand;
        public Command RefreshCommand
        {
            get { return refreshCommand ?? (refreshCommand = new Command(() => ExecuteRefreshCommand())); }
        }

        private void ExecuteRefreshCommand()
        {
            ExecuteRefreshCommand(CurrentTab);
        }

        public async void ExecuteRefreshCommand(string currentState)
        {
            // While a refresh or an add is in progress, another refresh returns at once.
            if (IsBusy)
                return;

            IsBusy = true;

            if (LastRefreshDateTime == null)
            {
                LastRefreshDateTime = DateTime.Now;
            }

            await CaseManager.Instance.DownloadCaseInbox(() =>
            {
                // After the download, a lost authorization is handed to CheckSessionExpiry
                // together with a LoginPage.
                CheckSessionExpiry(OnlineService.Instance.IsAuthorized, new LoginPage());

                FilterInbox();

                Device.BeginInvokeOnMainThread(() =>
                {
                    // Bound views are told about changes to Cases on the main thread.
                    OnPropertyChanged(nameof(Cases));

                    IsBusy = false;
                });
            },
                                                         currentState,
                                                         LastRefreshDateTime,
                                                         limit: null,
                                                         loadToOlder: false,
                                                         keyword: Keyword);

            IsBusy = false;
        }

        private void FilterInbox()
        {
        }

        private Command loadMoreCommand;
        public Command LoadMoreCommand
        {
            get { return loadMoreCommand ?? (loadMoreCommand = new Command(() => ExecuteLoadMoreCommand())); }
        }
        private void ExecuteLoadMoreCommand()
        {
            // A page that is still loading takes the same cursor, so scrolling waits for it.
            if (IsLoading) return;
            ExecuteLoadMoreCommand(CurrentTab);
        }

        /// <summary>
        /// This overload does not check IsLoading itself, so the search and tab switch call it even
        /// while a page is loading.
        /// </summary>
        public async void ExecuteLoadMoreCommand(string currentState)
        {
            IsLoading = true;

                // Loading older pages passes the oldest loaded CreatedDateTime as the cutoff with
                // loadToOlder true, so each page starts below what is already listed; on an empty list
                // the cutoff is null.
                await CaseManager.Instance.DownloadCaseInbox(() =>
                {
                    FilterInbox();

                    Device.BeginInvokeOnMainThread(() => {
                        OnPropertyChanged(nameof(Cases));
                        IsLoading = false;
                    });

                }, currentState, Cases?.Min(x => x.CreatedDateTime), NumOfCasesToLoad, loadToOlder: true, keyword: Keyword);
                
                IsLoading = false;
        }

        /// <summary>
        /// Switching tabs clears the list first, as a new search does.
        /// </summary>
        public override void ExecuteSetCurrentTabCommand(string currentTab = null)
        {
            // CurrentTab is stored first so that later refresh and load-more calls use the new
            // tab.
            CurrentTab = currentTab;
            CaseManager.Instance.ClearCases();
            ExecuteLoadMoreCommand(currentTab);
        }


        private Command addCaseCommand;
        public Command AddCaseCommand
        {
            get
            {
                return addCaseCommand ?? (addCaseCommand =
                    new Command(() => ExecuteAddCaseCommand()));
            }
        }
        public void ExecuteAddCaseCommand()
        {
            // IsBusy is shared with refresh, so an add tap while a refresh runs does nothing.
            if (IsBusy)
                return;

            IsBusy = true;
            AddCaseCommand.ChangeCanExecute();

            // The navigation is posted to the main thread, and IsBusy clears only after the modal
            // push completes, so repeated taps cannot stack pages.
            Task.Factory.StartNew(() =>
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    await page.Navigation.PushModalAsync(new CaseRequestPage());

                    IsBusy = false;
                });
            });
        }
        #endregion
    }
}
