/*
 * Builds the vendor home screen's state: access flags, the user's name and a list of work items
 * counted by workflow state, which the constructor starts loading at once. RetrieveWorkStates runs
 * on a background task, fetches per-state counts, merges states whose localized names match, then
 * publishes the list and a matching list height through property-change notifications. The
 * commands are created on first access and cached. Logout and module selection act on the page
 * passed to the constructor, with module selection treating it as a MasterDetailPage.
 */
using System;
using System.Collections.Generic;
using System.Data;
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
    public class VendorHomeViewModel : ViewModelBase
    {
        public VendorHomeViewModel(Page p)
            : base(p)
        {
            Title = DisplayableResources.Module_Home;

            // A missing user or a failed access check leaves work access false.
            HasWorkAccess = AppSession.User?.HasAccess("OWork", null) ?? false;

            Username = AppSession.User.ObjectName;

            // Only starts the background load, so WorkCounts is still unset when the constructor
            // returns.
            ExecuteRetrieveStatesCommand();
        }


        public bool HasWorkAccess { get; private set; }

        public bool HasCaseAccess { get; private set; }

        public string Username { get; private set; }

        public object WorkCounts { get; set; }

        public DataTable WorkCountDataTable { get; set; }
        public double WorkListHeight { get; set; }


        Command logoutCommand;
        public Command LogoutCommand
        {
            get
            {
                return logoutCommand ?? (logoutCommand = new Command(() => ExecuteLogoutCommand()));
            }
        }

        /// <summary>
        /// The confirmation result gates everything; after Yes, sync stops before session data is
        /// reset, and only then is the login page made the root.
        /// </summary>
        public async void ExecuteLogoutCommand()
        {
            if (await page.DisplayAlert(DisplayableResources.Action, DisplayableResources.Confirm_Logout,
                    DisplayableResources.Yes, DisplayableResources.No))
            {
                DataSyncService.Instance.StopDataSyncService();
                AppSession.ResetData();
                Application.Current.MainPage = new LoginPage();
            }
        }

        Command openWorkModuleCommand;
        public Command OpenWorkModuleCommand
        {
            get
            {
                return openWorkModuleCommand ?? (openWorkModuleCommand = new Command((moduleName) => ExecuteOpenWorkModuleCommand(moduleName.ToString())));
            }
        }

        /// <summary>
        /// "All" becomes an empty filter for the inbox page; the new inbox replaces the detail and
        /// the master pane is closed.
        /// </summary>
        public void ExecuteOpenWorkModuleCommand(string moduleName)
        {
            if (moduleName == "All")
            {
                moduleName = "";
            }
            (page as MasterDetailPage).Detail = new NavigationPage(new VendorWorkInboxPage(moduleName));
            (page as MasterDetailPage).IsPresented = false;

        }

        Command retrieveStatesCommand;
        public Command RetrieveStatesCommand
        {
            get
            {
                return retrieveStatesCommand ?? (retrieveStatesCommand = new Command(() => ExecuteRetrieveStatesCommand()));
            }
        }

        public void ExecuteRetrieveStatesCommand()
        {
            RetrieveWorkStates();
        }
        public void RetrieveWorkStates()
        {
            // The async lambda makes StartNew return a nested task that nothing awaits, so
            // failures inside are seen only through the catch below.
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    List<object> entries = new List<object>();
                    // The "All" entry is always first and has no count; its state "All" opens the
                    // inbox with the empty filter.
                    var allEntry = new
                    {
                        TranslatedState = "All",
                        State = "All",
                        Count = "",
                    };
                    entries.Add(allEntry);

                    WorkCountDataTable = await OnlineService.Instance.GetWorkCounts();

                    // Runs after the fetch so the authorization state it checks reflects that
                    // call.
                    CheckSessionExpiry(OnlineService.Instance.IsAuthorized, new LoginPage());
                    var workCounts = new Dictionary<string, Dictionary<string, int>>();
                    // Column 0 holds a state key and column 1 its count; rows whose keys share a
                    // localized name are merged, so keys A (3) and B (2) both shown as one name
                    // become "A,B" with count 5.
                    foreach (DataRow row in WorkCountDataTable.Rows)
                    {
                        var stateKey = row[0]?.ToString();
                        // A key with no resource yields null, and using null as a dictionary key
                        // throws, ending the load through the catch with no list published.
                        var state = VendorWorkflowState.ResourceManager.GetString(stateKey);
                        var count = int.Parse(row[1]?.ToString());
                        Dictionary<string, int> workWithCount = new Dictionary<string, int>();
                        workWithCount.Add(stateKey, count);
                        // Each name maps to a one-pair dictionary, so merging replaces it with a
                        // new pair of joined keys and summed count.
                        if (workCounts.ContainsKey(state))
                        {
                            var existing = workCounts[state];
                            var previousCount = existing.Values.First();
                            var joinedStateKeys = existing.Keys.First() + "," + stateKey;
                            var totalCount = previousCount + count;
                            Dictionary<string, int> merged = new Dictionary<string, int>();
                            merged.Add(joinedStateKeys, totalCount);
                            workCounts.Remove(state);
                            workCounts.Add(state, merged);
                        }
                        else
                        {
                            workCounts.Add(state, workWithCount);
                        }
                    }

                    foreach (string translatedState in workCounts.Keys)
                    {
                        // The localized name is shown, the joined state keys filter the inbox
                        // and the summed count is shown beside it; bindings read these names.
                        var entry = new
                        {
                            TranslatedState = translatedState,
                            State = workCounts[translatedState].Keys.First(),
                            Count = workCounts[translatedState].Values?.First()
                        };
                        entries.Add(entry);
                    }
                    WorkCounts = entries;
                    OnPropertyChanged(nameof(WorkCounts));
                    // Each row is 44.5 units high, so "All" plus two states gives 3 × 44.5 =
                    // 133.5.
                    WorkListHeight = 44.5 * entries.Count;
                    OnPropertyChanged(nameof(WorkListHeight));
                }
                catch (Exception e)
                {
                    LocalErrorLogManager.Instance.LogException(e);
                }
            });
        }




    }
}
