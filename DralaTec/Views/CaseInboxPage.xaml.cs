/*
 * Shows the case inbox, bound to a CaseInboxViewModel built from this page and an optional
 * starting state, and refreshes the current tab each time the page appears. The parameterless
 * constructor may also open the case request form modally for requestors with create access on
 * OCase.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DralaTec.ViewModels;
using DralaTec.UIComponents;
using DralaTec.Models;
using System.Threading.Tasks;

namespace DralaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CaseInboxPage : BaseContentPage
    {
        private CaseInboxViewModel caseInboxViewModel;

        public CaseInboxPage()
        {
            InitializeComponent();
            BindingContext = caseInboxViewModel = new CaseInboxViewModel(this, null);

            if(AppSession.User?.IsFMSSRRequestor ?? false)
            {
                if(AppSession.User?.HasCreateAccess("OCase") ?? false)
                {
                    // Waits one second on a background task, then pushes the modal on the main
                    // thread, where Xamarin.Forms navigation must run.
                    Task.Run(async () => {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                        Device.BeginInvokeOnMainThread(async () => {
                            await Navigation.PushModalAsync(new CaseRequestPage());
                        });
                    });
                }
            }
        }

        public CaseInboxPage(string currentState)
        {
            InitializeComponent();
            BindingContext = caseInboxViewModel = new CaseInboxViewModel(this, currentState);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A null CurrentTab is passed as an empty string.
            caseInboxViewModel.ExecuteRefreshCommand(caseInboxViewModel.CurrentTab ?? "");
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the page stays open.
            return true;
        }
    }
}
