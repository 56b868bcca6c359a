/*
 * Runs the initial database sync when constructed and tracks its progress, then routes to the
 * right home page on success or back to login on failure. The sync reports through three
 * callbacks, and each one marshals its work onto the UI thread.
 */
using DralaTec.Common;
using DralaTec.DataFramework;
using DralaTec.Models;
using DralaTec.Resources;
using DralaTec.Views;
using System;
using Xamarin.Forms;

namespace DralaTec.ViewModels
{
    public class InitializationViewModel : ViewModelBase
    {
        #region Attributes
        decimal progress;
        public decimal Progress
        {
            get { return progress; }
            set
            {
                // ProgressPercentage is derived, so it is raised only when SetProperty reports
                // that Progress actually changed.
                if(SetProperty(ref progress, value))
                {
                    OnPropertyChanged("ProgressPercentage");
                }
            }
        }

        public decimal ProgressPercentage
        {
            // Progress is a fraction: 0.25 shows as 25.
            get { return progress * 100; }
        }
        #endregion
        public InitializationViewModel(Page p) : base(p)
        {
            Title = DisplayableResources.Module_Initialization;
            try
            {
                // A synchronous throw from starting the sync is logged and handled like a reported
                // failure, using the master-data error message.
                Database.Current.SyncDatabase(initializationSucceeded, initializationFailed, updateProgress);
            }
            catch (Exception e)
            {
                LocalErrorLogManager.Instance.LogException(e);
                initializationFailed(Errors.MasterdataError);
            }
        }
        #region UI methods
        private void initializationSucceeded()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Vendor users get their own home page; every other user gets the standard one.
                if (AppSession.User is OMVendorUser)
                {
                    Application.Current.MainPage = new NavigationPage(new VendorHomePage());
                }
                else
                {
                    Application.Current.MainPage = new NavigationPage(new HomePage());
                }
            });
        }
        private void initializationFailed(string error)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The error is shown and dismissed before the app returns to the login page.
                await page.DisplayAlert(Errors.Error, error, DisplayableResources.Ok);
                Application.Current.MainPage = new LoginPage();
            });
        }
        private void updateProgress(decimal progress)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Progress = progress;
            });
        }
        #endregion
    }
}
