/*
 * Hosts the main master-detail shell: binds a HomeViewModel given this page, picks the first inbox
 * from the user's permissions, reloads states on each appearance and blocks the back button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DralaTec.Models;
using DralaTec.UIComponents;
using DralaTec.ViewModels;

namespace DralaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : BaseMasterDetailPage
    {
        private HomeViewModel homeViewModel;

        public HomePage()
        {
            InitializeComponent();

            BindingContext = homeViewModel = new HomeViewModel(this);

            // A null user or either missing permission falls through to the work inbox.
            if (AppSession.User?.IsFMSSRRequestor ?? false)
            {
                if (AppSession.User?.HasCreateAccess("OCase") ?? false)
                {
                    Detail = new NavigationPage(new CaseInboxPage());
                    return;
                }
            }

            Detail = new NavigationPage(new WorkInboxPage());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            homeViewModel.ExecuteRetrieveStatesCommand();
        }

        protected override bool OnBackButtonPressed()
        {
            // True marks the press as handled, so back never leaves this page.
            return true;
        }
    }
}
