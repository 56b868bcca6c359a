using DralaTec.Loadables;
using DralaTec.ViewModels;
using DralaTec.Models;
using DralaTec.UIComponents;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DralaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkDetailPage : BaseContentPage
    {
        private WorkDetailViewModel workDetailViewModel;

        public WorkDetailPage()
        : this(OMWork.CreateNewWork())
        {
        }

        public WorkDetailPage(OMWork work)
        {
            InitializeComponent();
            // Kept in a field so the back-button handler can reach the view model.
            BindingContext = workDetailViewModel = new WorkDetailViewModel(this, work);
        }

        protected override bool OnBackButtonPressed()
        {
            workDetailViewModel.ExecuteBackCommand();
            // Returning true tells Xamarin.Forms the back press is handled, so the page is never
            // popped automatically; only the view model's back command decides whether to leave.
            return true;
        }
    }
}
