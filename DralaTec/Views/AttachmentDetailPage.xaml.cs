/*
 * Shows one attachment from a collection by handing the page, the collection and the chosen item
 * to a view model that is both the binding context and the handler for the hardware back button.
 */
using DralaTec.ViewModels;
using System.Collections.ObjectModel;
using Xamarin.Forms.Xaml;

namespace DralaTec.Views
{
    /// <summary>
    /// Interaction logic for AttachmentDetailPage.xaml
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttachmentDetailPage : UIComponents.BaseContentPage
    {
        #region Private Members
        private AttachmentDetailViewModel attachmentDetailViewModel;
        #endregion

        #region Constructor
        public AttachmentDetailPage(ObservableCollection<Models.OMAttachment> attachments, Models.OMAttachment attachment)
        {
            InitializeComponent();

            // The view model is also kept in a field so the back-button override can reach it.
            this.BindingContext = attachmentDetailViewModel = new AttachmentDetailViewModel(this, attachments, attachment);
        }
        #endregion

        #region Override Functions
        protected override bool OnBackButtonPressed()
        {
            attachmentDetailViewModel.ExecuteBackCommand();
            // Returning true marks the press as handled, so Xamarin.Forms skips its default pop
            // and the view model's back command alone decides what happens.
            return true;
        }
        #endregion
    }
}
