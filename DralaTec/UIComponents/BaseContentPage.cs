/*
 * Content page that adds no behavior of its own.
 */
using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    public class BaseContentPage : ContentPage
    {
        public BaseContentPage()
        {
        }

    }
}
