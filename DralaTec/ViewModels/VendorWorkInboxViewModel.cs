using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using DralaTec.Common;
using DralaTec.DataFramework;
using DralaTec.Views;
using DralaTec.Models;
using DralaTec.Resources;
namespace DralaTec.ViewModels
{
    public class VendorWorkInboxViewModel : ViewModelBase
    {
        /// <summary>
        /// Kept on the shared WorkManager instance, so the list outlives this view model and is
        /// shared with other users of it.
        /// </summary>
        public ObservableCollection<OMWork> Works
        {
            get { return WorkManager.Instance.Works; }
            set { WorkManager.Instance.Works = value; }
        }

        OMWork selectedWork;
        public OMWork SelectedWork
        {
            get { return selectedWork; }
            set
            {
                SetProperty(ref selectedWork, value);
                if (selectedWork == null)
                    return;
                // Navigation goes through the main thread. The new value is set first so the bound
                // list shows the selection before the page opens.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await page.Navigation.PushModalAsync(new VendorWorkDetailPage(value));
                    // Cleared after the modal page opens so that tapping the same work again
                    // counts as a new selection and opens it again.
                    SelectedWork = null;
                });
            }
        }
        /// <summary>
        /// Gets a value indicating whether this <see cref="T:DralaTec.ViewModels.VendorWorkInboxViewModel"/> allow create.
        /// </summary>
        /// <value><c>true</c> if allow create; otherwise, <c>false</c>.</value>
        public bool AllowCreate { get; private set; }
        /// <summary>
        /// Gets or sets the num of works to load.
        /// </summary>
        /// <value>The num of works to load.</value>
        public int NumOfWorksToLoad { get; set; }
        /// <summary>
        /// Gets or sets the last refresh date time.
        /// </summary>
        /// <value>The last refresh date time.</value>
        public DateTime? LastRefreshDateTime { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="VendorWorkInboxViewModel"/> is loading.
        /// </summary>
        /// <value><c>true</c> if is loading; otherwise, <c>false</c>.</value>
        public bool IsLoading { get; set; }
        /// <summary>
        /// Gets or sets the keyword.
        /// </summary>
        /// <value>The keyword.</value>
        public string Keyword { get; set; }

        Command<string> searchCommand;
        /// <summary>
        /// Gets the search command.
        /// </summary>
        /// <value>The search command.</value>
        public Command<string> SearchCommand
        {
            get { return searchCommand ?? (searchCommand = new Command<string>(ExecuteSearchCommand)); }
        }
        /// <summary>
        /// Executes the search command.
        /// </summary>
        /// <param name="keyword">Keyword.</param>
        public void ExecuteSearchCommand(string keyword)
        {
            Keyword = keyword;
            // The list is cleared first so the load-more cursor below is worked out from an empty
            // set, not from the old results.
            WorkManager.Instance.ClearWorks();
            ExecuteLoadMoreCommand(CurrentTab);
        }
        Command clearSearchCommand;
        /// <summary>
        /// Gets the clear search command.
        /// </summary>
        /// <value>The clear search command.</value>
        public Command ClearSearchCommand
        {
            get { return clearSearchCommand ?? (clearSearchCommand = new Command(() => ExecuteClearSearchCommand())); }
        }
        /// <summary>
        /// Executes the clear search command.
        /// </summary>
        void ExecuteClearSearchCommand()
        {
            ExecuteSearchCommand(string.Empty);
        }
        Command refreshCommand;
        /// <summary>
        /// Gets the refresh command.
        /// </summary>
        /// <value>The refresh command.</value>
        public Command RefreshCommand
        {
            get { return refreshCommand ?? (refreshCommand = new Command(() => ExecuteRefreshCommand())); }
        }
        /// <summary>
        /// Executes the refresh command.
        /// </summary>
        void ExecuteRefreshCommand()
        {
            ExecuteRefreshCommand(CurrentTab);
        }
        /// <summary>
        /// Executes the refresh command.
        /// </summary>
        /// <param name="currentState">Current state.</param>
        public async void ExecuteRefreshCommand(string currentState)
        {
            // Stops a second refresh from starting while one is running. Load more does not check
            // this flag.
            if (IsBusy)
                return;
            IsBusy = true;
            // Set only on the first refresh and never changed here, so every later refresh passes
            // the same timestamp.
            if(!LastRefreshDateTime.HasValue)
                LastRefreshDateTime = DateTime.Now;
            await WorkManager.Instance.DownloadWorkInbox(() =>
            {
                // If the session is no longer authorized, the login page is passed on before the
                // list is updated.
                CheckSessionExpiry(OnlineService.Instance.IsAuthorized, new LoginPage());
                FilterInbox();
                Device.BeginInvokeOnMainThread(() =>
                {
                    OnPropertyChanged("Works");
                    IsBusy = false;
                });
            },
                currentState,
                LastRefreshDateTime,
                null,
                false,
                Keyword
            );
            // Also runs when the download returns, so a second refresh may start before the
            // callback on the main thread has finished.
            IsBusy = false;
        }

        void FilterInbox()
        {
        }

        Command loadMoreCommand;
        /// <summary>
        /// Gets the load more command.
        /// </summary>
        /// <value>The load more command.</value>
        public Command LoadMoreCommand
        {
            get { return loadMoreCommand ?? (loadMoreCommand = new Command(() => ExecuteLoadMoreCommand())); }
        }
        /// <summary>
        /// Executes the load more command.
        /// </summary>
        void ExecuteLoadMoreCommand()
        {
            // A page that is still loading takes the same cursor, so scrolling waits for it.
            if (IsLoading) return;
            ExecuteLoadMoreCommand(CurrentTab);
        }
        /// <summary>
        /// Executes the load more command.
        /// </summary>
        /// <param name="currentState">Current state.</param>
        public async void ExecuteLoadMoreCommand(string currentState)
        {
            IsLoading = true;
            await WorkManager.Instance.DownloadWorkInbox(() =>
            {
                FilterInbox();
                Device.BeginInvokeOnMainThread(() =>
                {
                    OnPropertyChanged("Works");
                    IsLoading = false;
                });
            },
                currentState,
                WorkManager.Instance.Works?.Min(x => x.CreatedDateTime),
                NumOfWorksToLoad,
                true,
                Keyword
            );
            // Also runs when the download returns, so IsLoading may go false before the
            // main-thread callback raises the Works change.
            IsLoading = false;
        }
        /// <summary>
        /// Executes the set current tab command.
        /// </summary>
        public override void ExecuteSetCurrentTabCommand(string currentTab = null)
        {
            CurrentTab = currentTab ?? "";
            // The works of the previous tab are cleared first, as a new search does. The raw
            // argument is passed on, so a null tab reaches the download as null, while CurrentTab
            // holds "".
            WorkManager.Instance.ClearWorks();
            ExecuteLoadMoreCommand(currentTab);
        }
        Command addWorkCommand;
        /// <summary>
        /// Gets the add work command.
        /// </summary>
        /// <value>The add work command.</value>
        public Command AddWorkCommand
        {
            get { return addWorkCommand ?? (addWorkCommand = new Command(() => ExecuteAddWorkCommand())); }
        }
        /// <summary>
        /// Executes the add work command.
        /// </summary>
        void ExecuteAddWorkCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            // Lets controls bound to the command check it again while the modal page is being
            // pushed.
            AddWorkCommand.ChangeCanExecute();
            // The push is posted back to the main thread, and IsBusy is released only after the
            // detail page has been shown.
            Task.Factory.StartNew(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await page.Navigation.PushModalAsync(new VendorWorkDetailPage());
                    IsBusy = false;
                });
            });
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="T:DralaTec.ViewModels.VendorWorkInboxViewModel"/> class.
        /// </summary>
        /// <param name="p">P.</param>
        /// <param name="currentState">Current state.</param>
        public VendorWorkInboxViewModel(Page p, string currentState = null) : base(p)
        {
            CurrentTab = currentState ?? "";
            // Without a signed-in user, create stays off.
            AllowCreate = AppSession.User?.HasCreateAccess("OWork") ?? false;
            NumOfWorksToLoad = 10;
            // The state key is looked up in the workflow-state resources for the title. An empty
            // or null state shows "All".
            if (!string.IsNullOrEmpty(currentState))
                p.Title = "Work: " + VendorWorkflowState.ResourceManager.GetString(currentState);
            else
                p.Title = "Work: All";
            // The first page loads with a null keyword, using the page size set above.
            ExecuteSearchCommand(null);
        }
    }
}
