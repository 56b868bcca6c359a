/*
 * Static helpers for app-wide screen changes: ending a session, showing an alert over the current
 * page, and resizing the shared font styles. The first two marshal their work onto the UI thread,
 * so they can be called from background code such as the web service helpers.
 */
using DralaTec.Models;
using Xamarin.Forms;
using DralaTec.Configs;
using DralaTec.Views;

namespace DralaTec.Common
{
    public class PageManager
    {
        public PageManager()
        {
        }

        /// <summary>
        /// Replaces the whole page stack with the login page, then shows the session-expired alert
        /// on that new page and clears the stored session.
        /// </summary>
        public static void ExpireSession()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Application.Current.MainPage = new LoginPage();
                // The alert is not awaited, so ResetData runs as soon as the alert is shown, not
                // after the user dismisses it.
                Application.Current.MainPage.DisplayAlert(Resources.Errors.Error, Resources.Errors.Session_Expired, Resources.DisplayableResources.Ok);
                AppSession.ResetData();
            });
        }

        public static void DisplayGlobalAlert(string title, string message, string cancelString)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Shows on whatever page is the main page when the queued action runs, which may
                // differ from the page current at the time of the call.
                Application.Current.MainPage.DisplayAlert(title, message, cancelString);
            });
        }

        /// <summary>
        /// Stores the base size in the settings and derives the other three styles in steps of 4;
        /// for example 12 gives 16, 20 and 24.
        /// </summary>
        public static void UpdateGlobalFontSize(double smallFont)
        {
            AppConfig.CurrentMobileSettings.smallFont = smallFont;
            Application.Current.Resources["SmallFontStyle"] = smallFont;
            Application.Current.Resources["MediumFontStyle"] = smallFont + 4;
            Application.Current.Resources["LargeFontStyle"] = smallFont + 8;
            Application.Current.Resources["ExtraLargeFontStyle"] = smallFont + 12;
        }
    }
}
