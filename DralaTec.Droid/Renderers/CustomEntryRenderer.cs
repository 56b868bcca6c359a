/*
 * Replaces the Android renderer for every Xamarin.Forms Entry in the app, changing the native
 * control's padding after the base renderer has set it up.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Entry), typeof(DralaTec.Droid.Renderers.CustomEntryRenderer))]

namespace DralaTec.Droid.Renderers
{
    public class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // The null check skips the padding change when no native control exists.
            if (Control != null)
            {
                // Zeroes only the top padding. Left, right and bottom keep the native entry's
                // values.
                Control.SetPadding(Control.PaddingLeft, 0, Control.PaddingRight, Control.PaddingBottom);
            }
        }
    }
}
