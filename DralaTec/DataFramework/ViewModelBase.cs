/*
 * Supplies property-change plumbing and shared behavior for view models. SetProperty raises
 * PropertyChanged only when a value actually changes, and ViewModelBase builds its title, tab and
 * paired busy flags on it. The page given to the constructor is the shared state behind back
 * navigation, stack clearing, failure alerts and session-expiry handling. Workflow posts hand back
 * the raw response and body, and ErrorMessage turns an error body into display text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DralaTec.Common;
using DralaTec.Resources;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DralaTec.DataFramework
{
    public class NotifyPropertyChangedExtension : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns whether the value changed. When the values are equal, nothing is assigned,
        /// onChanged is skipped and no event fires; on a change, onChanged runs before
        /// PropertyChanged is raised.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T currentValue, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(currentValue, value))
            {
                return false;
            }

            currentValue = value;
            if(onChanged != null)
            {
                onChanged();
            }

            OnPropertyChanged(propertyName);
            return true;
        }
    }

    public class ViewModelBase : NotifyPropertyChangedExtension
    {
        protected string title;
        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        protected string currentTab;
        public string CurrentTab
        {
            get => currentTab;
            set => SetProperty(ref currentTab, value);
        }

        public string Icon { get; set; }

        protected bool isBusy;
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                // Each flag's setter sets the other to its opposite, and the loop ends because
                // SetProperty returns false for an unchanged value. For example, IsBusy = true
                // sets IsNotBusy = false, which tries IsBusy = true; that is already true, so it
                // stops.
                if (SetProperty(ref isBusy, value))
                {
                    IsNotBusy = !isBusy;
                }
            }
        }

        protected bool isNotBusy;
        public bool IsNotBusy
        {
            get => isNotBusy;
            set
            {
                if (SetProperty(ref isNotBusy, value))
                {
                    IsBusy = !isNotBusy;
                }
            }
        }

        protected Page page;

        public ViewModelBase(Page page)
        {
            this.page = page;
            // Fields are set directly so no events fire before binding.
            isBusy = false;
            isNotBusy = true;
        }

        /// <summary>
        /// Leaves page null, so the members that use page need the other constructor.
        /// </summary>
        public ViewModelBase()
        {
            isNotBusy = true;
        }

        protected Command backCommand;
        /// <summary>
        /// Created on first read and cached, so bindings always get the same Command instance.
        /// </summary>
        public Command BackCommand => backCommand ?? (backCommand = new Command(ExecuteBackCommand));
        public virtual void ExecuteBackCommand()
        {
            page.Navigation.PopModalAsync();
        }

        protected Command<string> setCurrentTabCommand;
        public Command<string> SetCurrentTabCommand => setCurrentTabCommand ?? (setCurrentTabCommand = new Command<string>(ExecuteSetCurrentTabCommand));
        public virtual void ExecuteSetCurrentTabCommand(string currentTab)
        {
            CurrentTab = currentTab;
        }

        public virtual async Task ClearNavigation()
        {
            // Modals are emptied first, then the navigation stack is popped until only its root
            // page remains.
            if (page.Navigation != null)
            {
                // Each pop is awaited, since a stack's count drops only when its pop completes.
                while (page.Navigation.ModalStack.Count > 0)
                {
                    await page.Navigation.PopModalAsync();
                }
                while (page.Navigation.NavigationStack.Count > 1)
                {
                    await page.Navigation.PopAsync();
                }
            }
        }

        /// <summary>
        /// Posts a workflow action and reads the reply. A request that fails (no network, a
        /// timeout) shows the unknown error, clears busy and gives a null response.
        /// </summary>
        protected async Task<(HttpResponseMessage response, string content)> PostWorkflowAction(string url, HttpContent content)
        {
            try
            {
                // A non-success status does not throw, so its response and body still reach the
                // caller to check.
                var response = await OnlineService.BackgroundServiceClient.PostAsync(url, content);
                return (response, await response.Content.ReadAsStringAsync());
            }
            catch (Exception)
            {
                // The alert and busy reset are queued to the UI thread, so the null result can
                // reach the caller before the alert shows.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await page.DisplayAlert(Errors.Error, Errors.Unknown_Error, DisplayableResources.Ok);
                    IsBusy = false;
                });
                return (null, null);
            }
        }

        /// <summary>
        /// The Message of an error reply's JSON body; an empty or non-JSON body gives the unknown
        /// error.
        /// </summary>
        protected static string ErrorMessage(string responseContent)
        {
            try
            {
                // {"Message":"Bad id"} gives "Bad id"; a body of JSON null falls back to the
                // unknown error.
                return JsonConvert.DeserializeAnonymousType(responseContent, new { Message = "" })?.Message ?? Errors.Unknown_Error;
            }
            catch (JsonException)
            {
                return Errors.Unknown_Error;
            }
        }

        public virtual void CheckSessionExpiry(bool? isSessionValid, Page loginPage)
        {
            // A null validity counts as expired, because GetValueOrDefault gives false.
            if (!isSessionValid.GetValueOrDefault())
            {
                Device.BeginInvokeOnMainThread(async () => {
                    // With accept null, only the Ok button shows; navigation is cleared and the
                    // login page installed after it is dismissed.
                    await page.DisplayAlert("Session Expired!", "Please log in again.", null, "Ok");
                    await ClearNavigation();
                    Application.Current.MainPage = loginPage;
                    return;
                });
                // Runs at once on the calling thread, before the queued alert appears.
                IsBusy = false;
            }
        }
    }
}
