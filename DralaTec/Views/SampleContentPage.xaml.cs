/*
 * Code-behind for a page whose XAML is compiled at build time; the constructor only loads that
 * markup.
 */
using DralaTec.UIComponents;
using Xamarin.Forms.Xaml;

namespace DralaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SampleContentPage : BaseContentPage
    {
        public SampleContentPage()
        {
            InitializeComponent();
        }
    }
}
