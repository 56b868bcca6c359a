/*
 * Registered as the Android renderer for every NavigationPage in the app, so it takes the place of
 * the stock renderer for all navigation stacks.
 */
using Android.Content;
using Android.Content.Res;
using Android.Widget;
using DralaTec.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.NavigationPage), typeof(DralaTec.Droid.Renderers.FontAwesomeToolbarItemRenderer))]

namespace DralaTec.Droid.Renderers
{
    /// <summary>
    /// Renders NavigationPage elements. Its override only defers to the base navigation renderer.
    /// </summary>
    public class FontAwesomeToolbarItemRenderer : NavigationRenderer
    {
        /// <summary>
        /// The context is handed straight to NavigationRenderer, which uses it to build the native
        /// views.
        /// </summary>
        public FontAwesomeToolbarItemRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);
        }
    }
}
