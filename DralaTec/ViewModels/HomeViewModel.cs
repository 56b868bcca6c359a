/*
 * Backs the home screen: it shows the user's name, gates the work and case areas on access rights,
 * and lists per-state work and case counts. Construction immediately starts both count fetches,
 * each on a background task that builds a list headed by an "All" row, publishes it with a
 * matching list height, and logs any exception instead of throwing. The open-module commands swap
 * the Detail of the hosting MasterDetailPage and close its menu, so the page passed in is expected
 * to be one. Logout stops data sync, clears the session and returns to the login page after
 * confirmation.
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
    public class HomeViewModel : ViewModelBase
    {

        #region Attributes
        public bool HasWorkAccess { get; private set; }
        public bool HasCaseAccess { get; private set; }
        public string Username { get; private set; }
        #endregion

        public object WorkCounts { get; set; }
        public DataTable WorkCountDataTable { get; set; }
        public double WorkListHeight { get; set; }
        public object CaseCounts { get; set; }
        public DataTable CaseCountDataTable { get; set; }
        public double CaseListHeight { get; set; }
        Command logoutCommand;
        public Command LogoutCommand => logoutCommand ?? (logoutCommand = new Command(() => ExecuteLogoutCommand()));
        Command openWorkModuleCommand;
        public Command OpenWorkModuleCommand => openWorkModuleCommand ?? (openWorkModuleCommand = new Command(moduleName => ExecuteOpenWorkModuleCommand(moduleName.ToString())));
        Command openCaseModuleCommand;
        public Command OpenCaseModuleCommand => openCaseModuleCommand ??(openCaseModuleCommand = new Command(moduleName => ExecuteOpenCaseModuleCommand(moduleName.ToString())));
        Command openEquipmentModuleCommand;
        public Command OpenEquipmentModuleCommand => openEquipmentModuleCommand ?? (openEquipmentModuleCommand = new Command(() => ExecuteOpenEquipmentModuleCommand()));
        Command openOutboxModuleCommand;
        public Command OpenOutboxModuleCommand => openOutboxModuleCommand ?? (openOutboxModuleCommand = new Command(() => ExecuteOpenOutboxModuleCommand()));
        Command retrieveStatesCommand;
        public Command RetrieveStatesCommand => retrieveStatesCommand ?? (retrieveStatesCommand = new Command(() => ExecuteRetrieveStatesCommand()));


        public HomeViewModel(Page p) : base(p)
        {
            Title = DisplayableResources.Module_Home;
            // Access is false when there is no logged-in user or HasAccess denies it.
            HasWorkAccess = AppSession.User?.HasAccess("OWork", null) ?? false;
            HasCaseAccess = AppSession.User?.HasAccess("OCase", null) ?? false;
            Username = AppSession.User.ObjectName;
                
            // Loading the counts right away means the lists fill in asynchronously after the page
            // appears.
            ExecuteRetrieveStatesCommand();
        }

        //Command Implementations
        public async void ExecuteLogoutCommand()
        {
            // Nothing is torn down unless the user confirms the alert.
            bool answer = await page.DisplayAlert(DisplayableResources.Action, DisplayableResources.Confirm_Logout, DisplayableResources.Yes, DisplayableResources.No);
            if (answer == true)
            {
                // Sync is stopped before the session data is reset.
                DataSyncService.Instance.StopDataSyncService();
                AppSession.ResetData();
                Application.Current.MainPage = new LoginPage();
            }
        }
        public void ExecuteOpenWorkModuleCommand(string moduleName)
        {
            // "All" is turned into an empty module name, which is what the inbox page receives for
            // the unfiltered view.
            if(moduleName == "All")
                moduleName = "";
            (page as MasterDetailPage).Detail = new NavigationPage(new WorkInboxPage(moduleName));
            (page as MasterDetailPage).IsPresented = false;

        }
        public void ExecuteOpenCaseModuleCommand(string moduleName)
        {
            if (moduleName == "All")
                moduleName = "";
            (page as MasterDetailPage).Detail = new NavigationPage(new CaseInboxPage(moduleName));
            (page as MasterDetailPage).IsPresented = false;
        }
        public void ExecuteOpenEquipmentModuleCommand()
        {
            (page as MasterDetailPage).Detail = new NavigationPage(new EquipmentInboxPage());
            (page as MasterDetailPage).IsPresented = false;
        }
        public void ExecuteOpenOutboxModuleCommand()
        {
            (page as MasterDetailPage).Detail = new NavigationPage(new OutboxPage());
            (page as MasterDetailPage).IsPresented = false;
        }
        /// <summary>
        /// Starts both fetches without waiting; they run independently and either may finish first.
        /// </summary>
        public void ExecuteRetrieveStatesCommand()
        {
            RetrieveWorkStates();
            RetrieveCaseStates();
        }

        #region core methods
        public void RetrieveWorkStates()
        {
            // The async lambda runs fire-and-forget; errors are caught inside it and only logged,
            // so a failed fetch leaves the previous counts in place.
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    var entries = new List<object>();
                    // The leading "All" row has an empty count and is always first, even when the
                    // table has no rows.
                    entries.Add(new
                    {
                        State = "All",
                        Count = ""
                    });
                    WorkCountDataTable = await OnlineService.Instance.GetWorkCounts();
                    // The session check runs after each online call, using the service's
                    // IsAuthorized flag and a login page to go to.
                    CheckSessionExpiry(OnlineService.Instance.IsAuthorized, new LoginPage());
                    // Column 0 is read as the state and column 1 as its count.
                    foreach (DataRow row in WorkCountDataTable.Rows)
                    {
                        var entry = new
                        {
                            State = row[0],
                            Count = row[1]
                        };
                        entries.Add(entry);
                    }
                    WorkCounts = entries;
                    OnPropertyChanged("WorkCounts");

                    // Each row is 44.5 units tall, so 3 states plus "All" give 4 × 44.5 = 178.
                    WorkListHeight = 44.5 * entries.Count;
                    OnPropertyChanged("WorkListHeight");
                }
                catch (Exception e)
                {
                    LocalErrorLogManager.Instance.LogException(e);
                }
            });
        }

        public void RetrieveCaseStates()
        {
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    var entries = new List<object>();
                    entries.Add(new
                    {
                        State = "All",
                        Count = ""
                    });
                    CaseCountDataTable = await OnlineService.Instance.GetCaseCounts();
                    CheckSessionExpiry(OnlineService.Instance.IsAuthorized, new LoginPage());
                    // A repeated state name makes Add throw; the catch logs it and the case counts
                    // are not updated.
                    var caseStates = new Dictionary<string, string>();

                    foreach (DataRow row in CaseCountDataTable.Rows)
                    {
                        caseStates.Add(row[0].ToString(), row[1].ToString());
                    }
                 
                    entries.AddRange(caseStates
                        .OrderBy(x =>
                        {
                            // Fixed display order for known case states; any other state ranks -1
                            // and so sorts ahead of them, keeping its table order among other
                            // unknowns since OrderBy is stable.
                            switch (x.Key)
                            {
                                case "PendingHelpdesk":
                                    return 1;
                                case "InProgress":
                                    return 2;
                                case "PendingRating":
                                    return 3;
                                case "Close":
                                    return 4;
                                case "Cancelled":
                                    return 5;
                                default:
                                    return -1;
                            }
                        }).Select(x => new
                        {
                            State = x.Key,
                            Count = x.Value
                        }));

                    CaseCounts = entries;
                    OnPropertyChanged("CaseCounts");
                    // Same height rule as the work list: 44.5 per entry including "All".
                    CaseListHeight = 44.5 * entries.Count;
                    OnPropertyChanged("CaseListHeight");
                }
                catch (Exception e)
                {
                    LocalErrorLogManager.Instance.LogException(e);
                }
            });
        }
        #endregion
    }
}
