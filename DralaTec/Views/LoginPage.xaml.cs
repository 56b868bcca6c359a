/*
 * Shows the login screen bound to a view model that receives the page itself, and swallows the
 * hardware back button.
 */
using DralaTec.ViewModels;
using DralaTec.UIComponents;
using Xamarin.Forms.Xaml;

namespace DralaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : BaseContentPage
    {
        LoginViewModel loginViewModel;
        public LoginPage()
        {
            InitializeComponent();
            BindingContext = loginViewModel = new LoginViewModel(this);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so Xamarin.Forms does not pop the
            // page.
            return true;
        }
    }
}
