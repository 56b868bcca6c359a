/*
 * Gives the native control of each FontAwesomeLabel the bundled FontAwesome typeface, so its text
 * can show icon glyphs.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(DralaTec.UIComponents.FontAwesomeLabel), typeof(DralaTec.Droid.Renderers.FontAwesomeLabelRenderer))]

namespace DralaTec.Droid.Renderers
{
    public class FontAwesomeLabelRenderer : LabelRenderer
    {
        public FontAwesomeLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            // The base call must come first because it creates Control. A new Typeface is then
            // loaded from the assets on every element change.
            base.OnElementChanged(e);

            // Icons render only if fontawesome.ttf is bundled in the app assets under exactly this
            // name.
            Control.Typeface = Typeface.CreateFromAsset(MainActivity.Main.ApplicationContext.Assets, "fontawesome.ttf");
        }
    }
}
