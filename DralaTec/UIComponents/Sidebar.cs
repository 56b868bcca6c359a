/*
 * Content view whose constructor just fills it with a stack layout holding one fixed welcome
 * label.
 */
using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    public class Sidebar : ContentView
    {
        public Sidebar()
        {
            Content = new StackLayout
            {
                Children = {
                     new Label { Text = "Welcome to Xamarin.Forms!" }
                }
            };
        }
    }
}
