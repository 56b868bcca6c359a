/*
 * Handles sign-in. It remembers the last username in the application properties, checks whether
 * the app must be updated before logging on, and then logs on through the online service. On
 * success it fills the session, starts background data sync and replaces the main page. On failure
 * it shows an alert chosen from the returned message or from the exception's inner network error.
 * The password is cleared after each attempt that gets past the input checks.
 */
using DralaTec.Common;
using DralaTec.Models;
using DralaTec.Resources;
using DralaTec.Views;

using Xamarin.Forms;

namespace DralaTec.ViewModels
{
    public class LoginViewModel : DataFramework.ViewModelBase
    {
        private string username;

        private string password;

        public string Username { get => this.username; set => this.SetProperty(ref this.username, value); }

        public string Password { get => this.password; set => this.SetProperty(ref this.password, value); }

        public static string versionNumber;

        public string VersionNumber
        {
            get
            {
                return null;
            }
        }

        public LoginViewModel()
        {
        }

        public LoginViewModel(Page p) : base(p)
        {
            this.Title = DisplayableResources.Module_Login;

            // Pre-fills the username saved by the last login attempt.
            if (Application.Current.Properties.ContainsKey("username")) this.Username = (string)Application.Current.Properties["username"];
        }

        private Command loginCommand;
        public Command LoginCommand
        {
            // Created once on first read and reused after that.
            get => this.loginCommand ?? (this.loginCommand =
                new Command(() =>
                {
                    this.ExecuteLoginCommand();
                }));
        }

        public async void ExecuteLoginCommand()
        {
            // The username is stored before validation, so it is remembered even when this attempt
            // fails.
            if (!Application.Current.Properties.ContainsKey("username"))
                Application.Current.Properties.Add("username", username);
            else
                Application.Current.Properties["username"] = username;

            // This early return comes before the try block, so the password is not cleared on this
            // path.
            if (string.IsNullOrWhiteSpace(this.Username) || string.IsNullOrWhiteSpace(this.Password))
            {
                await this.page.DisplayAlert(Errors.Error, Errors.Login_EmptyUsernamePassword, null, DisplayableResources.Ok);
                return;
            }

            // Guards against a second tap while a login is running. IsBusy is cleared only in the
            // finally block below.
            if (this.IsBusy)
                return;

            this.IsBusy = true;

            try
            {
                OnlineService onlineService = OnlineService.Instance;
                var applicationCommon = ApplicationCommon.Instance;

                // The update check runs before credentials are sent. When an update is required
                // the method returns without logging on, whether or not the user opens the
                // download link.
                if (await onlineService.GetIsUpdateRequired(Device.RuntimePlatform, applicationCommon.GetCurrentAppVersion(), applicationCommon.GetCurrentAppVersionNumber()))
                {
                    if (await this.page.DisplayAlert(Errors.Error, Errors.Login_ApplicationNeedsUpdate, DisplayableResources.Ok, DisplayableResources.Cancel))
                    {
                        var downloadUrl = await onlineService.GetDownloadUrlAsync(Device.RuntimePlatform);

                        if (!string.IsNullOrWhiteSpace(downloadUrl)) Device.OpenUri(new System.Uri(downloadUrl));
                    }

                    return;
                }

                UserData userData = await onlineService.LogonAsync(this.Username, this.Password);
                if (userData != null)
                {
                    // The logon result is judged by its message text: exactly "Success" signs in,
                    // and any other message is shown to the user as it is.
                    if (userData.Message == "Success")
                    {
                        // Old session data is reset before the new user data is stored and
                        // UpdateSessionData runs, and sync starts only after the session holds the
                        // user.
                        AppSession.ResetData();
                        AppSession.Userdata = userData;
                        AppSession.UpdateSessionData();

                        DataSyncService.Instance.StartDataSyncService();

                        Application.Current.MainPage = new InitializationPage();
                    }
                    else await this.page.DisplayAlert(Errors.Error, userData.Message, DisplayableResources.Ok);
                }
                else await this.page.DisplayAlert(Errors.Error, Errors.Unknown_Error, DisplayableResources.Ok);
            }
            catch (System.Exception exc)
            {
                // Network failures are recognised through the inner exception. A socket error with
                // a code other than the two checked shows no alert, though every exception is
                // still logged.
                if (exc.InnerException is System.Net.WebException && exc.InnerException?.Message == "Error: NameResolutionFailure")
                    await this.page.DisplayAlert(Errors.Error, "Please check your connection availability.", DisplayableResources.Ok);
                else if (exc.InnerException is System.Net.WebException &&
                         exc.InnerException?.InnerException is System.Net.Sockets.SocketException)
                {
                    if ((exc.InnerException.InnerException as System.Net.Sockets.SocketException).ErrorCode == 10065)
                        await this.page.DisplayAlert(Errors.Error, "Server is unreachable at the moment.", DisplayableResources.Ok);
                    else if ((exc.InnerException.InnerException as System.Net.Sockets.SocketException).ErrorCode == 10051)
                        await this.page.DisplayAlert(Errors.Error, "Please check your connection availability.", DisplayableResources.Ok);
                }
                else
                    await this.page.DisplayAlert(Errors.Error, Errors.Unknown_Error, DisplayableResources.Ok);
                LocalErrorLogManager.Instance.LogException(exc);
            }
            finally
            {
                // Runs on every path after the busy check, including the update return, and clears
                // the password and the busy flag on the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Password = string.Empty;
                    this.IsBusy = false;
                    return;
                });
            }
        }
    }
}
