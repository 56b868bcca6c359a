/*
 * Lets the user pick an approval process and then one user for each of its hierarchy levels, and
 * hands the result back through a callback. Each pick goes through a modal ListSelectorPage whose
 * callback writes into SelectedApprovalProcess, CustomApprovalHierarchyLevels or a level's user
 * list. Choosing a process rebuilds the level list from scratch, so users picked earlier are
 * dropped. Confirm validates that state, passes the process and a copy of the level list to the
 * callback and closes the modal; backing out passes two nulls instead. IsBusy stops the commands
 * from opening a second picker or confirming twice while one is in progress.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DralaTec.DataFramework;
using DralaTec.Models;
using DralaTec.Resources;
using DralaTec.Views;
using Xamarin.Forms;

namespace DralaTec.ViewModels
{
    public class ApprovalProcessViewModel : ViewModelBase
    {
        public OMApprovalProcess SelectedApprovalProcess { get { return selectedApprovalProcess; } set { SetProperty(ref selectedApprovalProcess, value); } }
        public List<OMCustomApprovalHierarchyLevel> CustomApprovalHierarchyLevels { get { return customApprovalHierarchyLevels; } set { SetProperty(ref customApprovalHierarchyLevels, value); } }
        /// <summary>
        /// Decides how many levels are offered when a process is chosen; it is set only in the
        /// constructor.
        /// </summary>
        private CustomApprovalHierarchyLevelSelectionMethod CustomApprovalUserSelectionMethod { get; set; }
        public ObservableCollection<OMApprovalProcess> AvailableApprovalProcesses { get; set; }

        /// <summary>
        /// Receives the confirmed process and levels, or two nulls when the user backs out.
        /// </summary>
        private Action<OMApprovalProcess, List<OMCustomApprovalHierarchyLevel>> CallBack { get; set; }

        public Command ShowApprovalProcessesCommand { get; set; }
        public Command<Guid?> ShowApprovalHierarchyLevelUsersCommand { get; set; }
        public Command ConfirmCommand { get; set; }

        private OMApprovalProcess selectedApprovalProcess;
        private List<OMCustomApprovalHierarchyLevel> customApprovalHierarchyLevels;

        public ApprovalProcessViewModel(Page p, List<OMApprovalProcess> availableApprovalProcesses, CustomApprovalHierarchyLevelSelectionMethod customApprovalUserSelectionMethod, Action<OMApprovalProcess, List<OMCustomApprovalHierarchyLevel>> callBack) : base(p)
        {
            CustomApprovalHierarchyLevels = new List<OMCustomApprovalHierarchyLevel>();
            CustomApprovalUserSelectionMethod = customApprovalUserSelectionMethod;
            // The caller's items are copied into a new collection, so later changes to the
            // caller's list do not reach the picker.
            AvailableApprovalProcesses = new ObservableCollection<OMApprovalProcess>(availableApprovalProcesses);
            CallBack = callBack;

            ShowApprovalProcessesCommand = new Command(ShowApprovalProcesses);
            ShowApprovalHierarchyLevelUsersCommand = new Command<Guid?>(ShowApprovalHierarchyLevelUsers);
            ConfirmCommand = new Command(Confirm);
        }

        private async void ShowApprovalProcesses()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            // IsBusy is cleared both in the selection callback and again right after the modal has
            // been pushed.
            await page.Navigation.PushModalAsync(new ListSelectorPage("Select Approval Process", AvailableApprovalProcesses, obj =>
                {
                    // A null obj, as sent by the selector's Remove command, clears the selected
                    // process and leaves the level list empty.
                    var process = obj as OMApprovalProcess;
                    SelectedApprovalProcess = process;
                    var levels = new List<OMCustomApprovalHierarchyLevel>();
                    if (process != null && process.ApprovalHierarchyLevels != null)
                    {
                        var approvalHierarchyLevels = new List<OMApprovalHierarchyLevel>();
                        // SelectAll offers every level of the process; LevelByLevel offers only the
                        // first level, and a process with no levels gives an empty list.
                        if (CustomApprovalUserSelectionMethod == CustomApprovalHierarchyLevelSelectionMethod.SelectAll)
                            approvalHierarchyLevels.AddRange(process.ApprovalHierarchyLevels);
                        else if (CustomApprovalUserSelectionMethod == CustomApprovalHierarchyLevelSelectionMethod.LevelByLevel && process.ApprovalHierarchyLevels.Count > 0)
                        {
                            approvalHierarchyLevels.Add(process.ApprovalHierarchyLevels[0]);
                        }

                        foreach (var level in approvalHierarchyLevels)
                        {
                            // Each custom level gets a fresh ObjectID, which the user picker's
                            // command parameter uses to find it. For example, a process with three
                            // levels under SelectAll yields three custom levels, none with users
                            // yet.
                            var customLevel = new OMCustomApprovalHierarchyLevel();
                            customLevel.ObjectID = Guid.NewGuid();
                            customLevel.ApprovalHierarchyLevelID = level.ObjectID;
                            customLevel.ApprovalHierarchyLevel = level;
                            levels.Add(customLevel);
                        }
                    }

                    // The list is replaced rather than edited in place, because a plain List
                    // raises no change notifications of its own.
                    CustomApprovalHierarchyLevels = levels;
                    IsBusy = false;
                },
                    Application.Current.Resources["ObjectSelectionTemplate"] as DataTemplate));
            IsBusy = false;
        }

        private async void ShowApprovalHierarchyLevelUsers(Guid? customLevelID)
        {
            if (IsBusy)
                return;

            // The level is found by its generated ObjectID. A null ID or one not in the list
            // matches nothing and ends in the no-users alert, as does a level with no hierarchy
            // level or with a null or empty user list.
            OMCustomApprovalHierarchyLevel customLevel = null;
            foreach (OMCustomApprovalHierarchyLevel level in CustomApprovalHierarchyLevels)
            {
                if (level.ObjectID == customLevelID)
                {
                    customLevel = level;
                    break;
                }
            }

            if (customLevel == null
                || customLevel.ApprovalHierarchyLevel == null
                || customLevel.ApprovalHierarchyLevel.UserListForThisApprovalLevel == null
                || customLevel.ApprovalHierarchyLevel.UserListForThisApprovalLevel.Count == 0)
            {
                await page.DisplayAlert(Errors.Error, "There are no users available for selection.", DisplayableResources.Ok);
                return;
            }

            IsBusy = true;

            await page.Navigation.PushModalAsync(new ListSelectorPage("Select User", customLevel.ApprovalHierarchyLevel.UserListForThisApprovalLevel, obj =>
                {
                    // Picking a user replaces the level's users with a list holding only that
                    // user. Remove passes null and leaves the list empty, which Confirm then
                    // rejects.
                    var user = obj as OMUser;
                    var levelUsers = new List<OMCustomApprovalHierarchyLevelUser>();
                    if (user != null)
                    {
                        var levelUser = new OMCustomApprovalHierarchyLevelUser();
                        levelUser.ObjectID = Guid.NewGuid();
                        levelUser.AssignedUserID = user.ObjectID;
                        levelUser.AssignedUser = user;
                        levelUsers.Add(levelUser);
                    }

                    customLevel.CustomApprovalHierarchyLevelUsers = levelUsers;
                    IsBusy = false;
                },
                    Application.Current.Resources["ObjectSelectionTemplate"] as DataTemplate));
            IsBusy = false;
        }

        private async void Confirm()
        {
            // A second tap while the first confirmation runs is ignored.
            if (IsBusy) return;
            // Checks run in order and the first failure wins: a missing process, then, level by
            // level, a level with no users, or one that ValidateHasSufficientUsers rejects while a
            // required approval count is set. The duplicate-user check runs only when all of these
            // pass.
            var validationMessage = string.Empty;

            if (SelectedApprovalProcess == null)
            {
                validationMessage = string.Format(Errors.Field_IsRequired, "Approval Process");
            }

            for (var i = 0; i < CustomApprovalHierarchyLevels.Count && string.IsNullOrEmpty(validationMessage); i++)
            {
                var customLevel = CustomApprovalHierarchyLevels[i];
                if (customLevel.CustomApprovalHierarchyLevelUsers == null || customLevel.CustomApprovalHierarchyLevelUsers.Count == 0)
                {
                    validationMessage = string.Format(Errors.Field_IsRequired, "Approval User(s)");
                }
                else if (!customLevel.ValidateHasSufficientUsers() && customLevel.ApprovalHierarchyLevel?.NumberOfApprovalsRequired != null)
                {
                    validationMessage = string.Format(Errors.CustomApprovalHierarchyLevel_InsufficientUsers, customLevel.ApprovalHierarchyLevel.NumberOfApprovalsRequired);
                }
            }

            if (string.IsNullOrEmpty(validationMessage))
            {
                // A non-empty result is shown to the user as the duplicated user's name.
                var duplicateUserName = OMCustomApprovalHierarchyLevel.ValidateDuplicateCustomApprovalHierarchyLevelUser(CustomApprovalHierarchyLevels);
                if (!string.IsNullOrEmpty(duplicateUserName))
                {
                    validationMessage = string.Format(Errors.CustomApprovalHierarchyLevel_DuplicateUsers, duplicateUserName);
                }

            }

            if (!string.IsNullOrEmpty(validationMessage))
            {
                await page.DisplayAlert(Errors.Error, validationMessage, DisplayableResources.Ok);
                return;
            }

            IsBusy = true;
            // The callback gets a new list holding the same level objects, so later replacement of
            // CustomApprovalHierarchyLevels here does not change what the caller received.
            var levels = new List<OMCustomApprovalHierarchyLevel>();
            foreach (var level in CustomApprovalHierarchyLevels)
            {
                levels.Add(level);
            }

            // The callback runs on a thread-pool thread, and the modal closes only after it
            // returns.
            await Task.Run(() => CallBack.Invoke(SelectedApprovalProcess, levels));
            await page.Navigation.PopModalAsync();
            IsBusy = false;
        }

        public override void ExecuteBackCommand()
        {
            // The caller is told of the cancel with two nulls before the base back handling runs.
            CallBack.Invoke(null, null);
            base.ExecuteBackCommand();
        }
    }
}
