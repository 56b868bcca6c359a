using DralaTec.UIComponents;
using DralaTec.Models;
using DralaTec.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DralaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class CaseDetailPage : BaseContentPage
    {
        CaseDetailViewModel caseDetailViewModel;
        public CaseDetailPage(OMCase _case)
        {
            InitializeComponent();

            this.BindingContext = caseDetailViewModel = new CaseDetailViewModel(this, _case);
        }

        /// <summary>
        /// With no case given, a new case is created and shown.
        /// </summary>
        public CaseDetailPage() : this(OMCase.CreateNewCase()) { }

        protected override bool OnBackButtonPressed()
        {
            caseDetailViewModel.ExecuteBackCommand();

            // Returning true marks the back press as handled, so the page stays open unless the
            // view model's back command closes it.
            return true;
        }
    }
}
