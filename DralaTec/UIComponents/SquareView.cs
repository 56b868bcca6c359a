/*
 * Binds its own WidthRequest to its laid-out Height, so whatever height layout gives it, the
 * requested width follows and matches.
 */
using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    public class SquareView : ContentView
    {
        public SquareView()
        {
            Binding binding = new Binding
            {
                Path = nameof(Height),
                Mode = BindingMode.TwoWay,
                Source = this
            };

            this.SetBinding(WidthRequestProperty, binding);
        }
    }
}
