/*
 * Sets up a page that binds to a new view model given the page itself, and blocks back navigation.
 */
using DralaTec.UIComponents;
using DralaTec.ViewModels;
using Xamarin.Forms.Xaml;

namespace DralaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InitializationPage : BaseContentPage
    {
        private InitializationViewModel initializationViewModel;

        public InitializationPage()
        {
            InitializeComponent();

            this.BindingContext = initializationViewModel = new DralaTec.ViewModels.InitializationViewModel(this);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the default navigation away from
            // this page never runs.
            return true;
        }
    }
}
