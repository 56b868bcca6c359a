/*
 * Android renderer for DescriptionLabel that limits the native TextView to two lines.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(DralaTec.UIComponents.DescriptionLabel), typeof(DralaTec.Droid.Renderers.DescriptionLabelRenderer))]

namespace DralaTec.Droid.Renderers
{
    public class DescriptionLabelRenderer : LabelRenderer
    {
        public DescriptionLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            // The null-conditional skips the call when no native control exists. With the limit
            // set, lines after the second are not shown.
            Control?.SetMaxLines(2);
        }
    }
}
