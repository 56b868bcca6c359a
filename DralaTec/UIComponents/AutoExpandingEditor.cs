/*
 * Editor that invalidates its measure whenever its text or binding context changes, so the layout
 * measures it again and its height can track the text.
 */
using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    public class AutoExpandingEditor : Editor
    {
        public AutoExpandingEditor()
        {
            TextChanged += OnTextChanged;
            BindingContextChanged += OnTextChanged;
        }

        ~AutoExpandingEditor()
        {
            TextChanged -= OnTextChanged;
        }

        public void OnTextChanged(object sender, System.EventArgs e)
        {
            InvalidateMeasure();
        }

    }
}
