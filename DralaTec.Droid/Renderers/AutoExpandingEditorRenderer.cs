/*
 * Android renderer for AutoExpandingEditor that adjusts the native EditText once the editor
 * element is attached.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(DralaTec.UIComponents.AutoExpandingEditor), typeof(DralaTec.Droid.Renderers.AutoExpandingEditorRenderer))]

namespace DralaTec.Droid.Renderers
{
    public class AutoExpandingEditorRenderer : EditorRenderer
    {
        public AutoExpandingEditorRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            // Skipped when no native view exists, for example when the element is being detached.
            if (Control != null)
            {
                // Turns off the vertical scrollbar and zeroes only the top padding, keeping the
                // left, right and bottom padding as they are.
                Control.VerticalScrollBarEnabled = false;
                Control.SetPadding(Control.PaddingLeft, 0, Control.PaddingRight, Control.PaddingBottom);
            }
        }
    }
}
