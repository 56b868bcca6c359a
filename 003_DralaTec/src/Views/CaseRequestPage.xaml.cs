using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DralaTec.UIComponents;
using DralaTec.ViewModels;

using DralaTec.Models;
using FFImageLoading.Svg.Forms;



using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using FFImageLoading.Forms;


namespace DralaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CaseRequestPage : BaseCarouselPage
    {
        private CaseRequestViewModel caseRequestViewModel;


        public CaseRequestPage(OMCase _case)
        {
            InitializeComponent();
            BindingContext = caseRequestViewModel = new CaseRequestViewModel(this, _case);

            DLToolkit.Forms.Controls.FlowListView.Init();
        }

        /// <summary>
        /// The parameterless constructor opens the page for a brand-new case.
        /// </summary>
        public CaseRequestPage() : this(OMCase.CreateNewCase())
        {
        }

        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();
            // The null check matters because OnCurrentPageChanged can fire during
            // InitializeComponent, before the view model is assigned.
            if (caseRequestViewModel != null)
            {
                caseRequestViewModel.UpdateTitle();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            caseRequestViewModel.ExecuteBackCommand();
            // Returning true marks the back press as handled, so the page is never popped here;
            // leaving the page is up to the view model's back command.
            return true;
        }
    }
}
