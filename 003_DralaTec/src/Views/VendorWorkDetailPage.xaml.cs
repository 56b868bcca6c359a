using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DralaTec.Models;
using DralaTec.UIComponents;
using DralaTec.ViewModels;

namespace DralaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VendorWorkDetailPage : BaseContentPage
    {
        private VendorWorkDetailViewModel vendorWorkDetailViewModel;

        /// <summary>
        /// With no work given, the page starts on a new blank job.
        /// </summary>
        public VendorWorkDetailPage() : this(OMWork.CreateNewWork())
        {
        }

        public VendorWorkDetailPage(OMWork work)
        {
            InitializeComponent();
            BindingContext = vendorWorkDetailViewModel = new VendorWorkDetailViewModel(this, work);
        }

        protected override bool OnBackButtonPressed()
        {
            vendorWorkDetailViewModel.ExecuteBackCommand();
            // Returning true marks the hardware back press as handled, so the page is not popped
            // automatically; any navigation away must come from the view model's back command.
            return true;
        }
    }
}
