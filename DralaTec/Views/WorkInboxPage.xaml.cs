/*
 * Hosts the work inbox view model as the page's binding context, optionally seeded with a starting
 * state, refreshes it for the current tab whenever the page appears, and swallows the back button.
 */
using DralaTec.ViewModels;
using Xamarin.Forms.Xaml;

namespace DralaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkInboxPage : UIComponents.BaseContentPage
    {
        private WorkInboxViewModel workInboxViewModel;

        public WorkInboxPage()
        {
            InitializeComponent();
            BindingContext = workInboxViewModel = new WorkInboxViewModel(this, null);
        }
        public WorkInboxPage(string currentState)
        {
            InitializeComponent();
            BindingContext = workInboxViewModel = new WorkInboxViewModel(this, currentState);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A null CurrentTab is passed as an empty string.
            workInboxViewModel.ExecuteRefreshCommand(workInboxViewModel.CurrentTab ?? "");
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the page is not popped.
            return true;
        }
    }
}
