/*
 * Shows a localized alert with a title, a message and an OK button; the task returned by
 * DisplayAlert is not awaited, so the method returns before the alert closes.
 */
using DralaTec.Resources;

using Xamarin.Forms;

namespace DralaTec.Extensions
{
    public static class PageExtensions
    {
        public static void DisplaySubmittedPopup(this Page page)
        {
            page.DisplayAlert(DisplayableResources.Submitted, DisplayableResources.Ensure_Outbox_Sync, DisplayableResources.Ok);
        }
    }
}
