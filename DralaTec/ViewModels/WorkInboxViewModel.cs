/*
 * Drives the work inbox list: the items live in WorkManager.Instance.Works, and this view model
 * asks WorkManager to download more, then raises a change for Works on the main thread. A new
 * search, the constructor and a tab switch clear the list and load older items page by page.
 * Refresh asks for items newer than LastRefreshDateTime. IsBusy guards refresh and item creation,
 * and IsLoading guards paging.
 */
using DralaTec.Common;
using DralaTec.DataFramework;
using DralaTec.Models;
using DralaTec.Resources;
using DralaTec.Views;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DralaTec.ViewModels
{
	public class WorkInboxViewModel : ViewModelBase
	{
		public WorkInboxViewModel(Page p, string currentState = null) : base(p)
		{
			// A null state becomes an empty tab, which the title labels as all work.
			base.CurrentTab = currentState ?? "";
			// The result is false when there is no user or no create access.
			AllowCreate = AppSession.User?.HasCreateAccess("OWork") ?? false;
			NumOfWorksToLoad = 10;

			if (!string.IsNullOrEmpty(currentState))
				p.Title = $"Work: {WorkflowState.ResourceManager.GetString(currentState)}";
			else
				p.Title = "Work: All";

			// Runs with a null keyword, which clears the shared list and loads the first page.
			ExecuteSearchCommand(null);
		}

		public ObservableCollection<OMWork> Works
		{
			get
			{
				return WorkManager.Instance.Works;
			}
			set
			{
				WorkManager.Instance.Works = value;
			}
		}

		OMWork selectedWork;
		public OMWork SelectedWork
		{
			get
			{
				return selectedWork;
			}
			set
			{
				// After the detail page is pushed the selection is reset to null, and the early
				// return keeps that reset from navigating again.
				SetProperty(ref selectedWork, value);

				if (selectedWork == null)
					return;

				Device.BeginInvokeOnMainThread(async () =>
				{
					await page.Navigation.PushModalAsync(new WorkDetailPage(value));
					SelectedWork = null;
				});
			}
		}

		public bool AllowCreate { get; private set; }
		public int NumOfWorksToLoad { get; set; }
		public DateTime? LastRefreshDateTime { get; set; }
		public bool IsLoading { get; set; }
		public string Keyword { get; set; }

		Command<string> searchCommand;
		public Command<string> SearchCommand => searchCommand ?? (searchCommand = new Command<string>(keyword => ExecuteSearchCommand(keyword)));
		public void ExecuteSearchCommand(string keyword)
		{
			Keyword = keyword;
			WorkManager.Instance.ClearWorks();
			ExecuteLoadMoreCommand(base.CurrentTab);
		}

		Command clearSearchCommand;
		public Command ClearSearchCommand => clearSearchCommand ?? (clearSearchCommand = new Command(() => ExecuteClearSearchCommand()));
		private void ExecuteClearSearchCommand()
		{
			ExecuteSearchCommand(string.Empty);
		}

		Command refreshCommand;
		public Command RefreshCommand => refreshCommand ?? (refreshCommand = new Command(() => ExecuteRefreshCommand()));
		private void ExecuteRefreshCommand()
		{
			ExecuteRefreshCommand(base.CurrentTab);
		}
		async public void ExecuteRefreshCommand(string currentState)
		{
			if (IsBusy)
				return;
			IsBusy = true;

			//if not set, set refresh to now
			if (LastRefreshDateTime == null)
				LastRefreshDateTime = DateTime.Now;

			// With loadToOlder false, LastRefreshDateTime asks for items newer than that time. The
			// callback checks the session against OnlineService authorization before updating the
			// list.
			await WorkManager.Instance.DownloadWorkInbox(() =>
			{
				//check session
				CheckSessionExpiry(OnlineService.Instance.IsAuthorized, new Views.LoginPage());

				FilterInbox();

				//Consume results
				Device.BeginInvokeOnMainThread(() =>
				{
					OnPropertyChanged(nameof(Works));
					IsBusy = false;
				});
			}, currentState: currentState, dateTimeSince: LastRefreshDateTime, loadToOlder: false, keyword: Keyword);

			// IsBusy is also cleared here once the awaited download returns, in addition to being
			// cleared in the callback.
			IsBusy = false;
		}

		private void FilterInbox()
		{
		}

		Command loadMoreCommand;
		public Command LoadMoreCommand => loadMoreCommand ?? (loadMoreCommand = new Command(() => ExecuteLoadMoreCommand()));
		private void ExecuteLoadMoreCommand()
		{
			// A page that is still loading takes the same cursor, so scrolling waits for it.
			if (IsLoading) return;
			ExecuteLoadMoreCommand(base.CurrentTab);
		}
		/// <summary>
		/// The oldest CreatedDateTime in the list is the cursor. For example, with ten items
		/// loaded, the next call asks for up to NumOfWorksToLoad (10) items older than the oldest
		/// of them.
		/// </summary>
		async public void ExecuteLoadMoreCommand(string currentState)
		{
			IsLoading = true;

			await WorkManager.Instance.DownloadWorkInbox(() =>
			{
				FilterInbox();

				//Consume results
				Device.BeginInvokeOnMainThread(() =>
				{
					OnPropertyChanged(nameof(Works));
					IsLoading = false;
				});

			}, currentState: currentState, dateTimeSince: WorkManager.Instance.Works?.Min(x => x.CreatedDateTime), limit: this.NumOfWorksToLoad, loadToOlder: true, keyword: Keyword);
			IsLoading = false;
		}

		/// <summary>
		/// Switching tabs clears the list first, as a new search does.
		/// </summary>
		public override void ExecuteSetCurrentTabCommand(string currentTab = null)
		{
			base.CurrentTab = currentTab ?? "";
			// The orders of the previous tab are cleared first, as a new search does.
			WorkManager.Instance.ClearWorks();
			// CurrentTab stores an empty string in place of null, while the raw currentTab value
			// is what goes to the download.
			ExecuteLoadMoreCommand(currentTab);
		}

		Command addWorkCommand;
		public Command AddWorkCommand => addWorkCommand ?? (addWorkCommand = new Command(() => ExecuteAddWorkCommand()));

		private void ExecuteAddWorkCommand()
		{
			// Blocks a second tap while the detail page is being opened; IsBusy is cleared only
			// after the push finishes.
			if (IsBusy)
				return;
			IsBusy = true;

			AddWorkCommand.ChangeCanExecute();

			Task.Factory.StartNew(() =>
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					// No work item is passed here, unlike SelectedWork, which opens WorkDetailPage
					// with the chosen item.
					await page.Navigation.PushModalAsync(new WorkDetailPage());
					IsBusy = false;
				});
			});

		}

	}

}
