/*
 * Shows one vendor work item, either a given one or a newly created one, with the page's view
 * model as binding context. The back button and attachment taps go to commands on that view model.
 * Each attachment appears as a round thumbnail whose tap passes that attachment to the
 * view-attachment command.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ImageCircle.Forms.Plugin.Abstractions;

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
        /// With no argument, the page opens on a work item from OMWork.CreateNewWork.
        /// </summary>
        public VendorWorkDetailPage() : this(OMWork.CreateNewWork())
        {
        }

        public VendorWorkDetailPage(OMWork work)
        {
            InitializeComponent();
            // The gallery builds its items from this template, so it is set before the binding
            // context brings the attachments.
            attachmentGallery.ItemTemplate = new DataTemplate(CreateAttachmentImage);
            BindingContext = vendorWorkDetailViewModel = new VendorWorkDetailViewModel(this, work);
        }

        protected override bool OnBackButtonPressed()
        {
            vendorWorkDetailViewModel.ExecuteBackCommand();
            // Returning true stops the default back navigation, so leaving the page is up to the
            // view model.
            return true;
        }

        private View CreateAttachmentImage()
        {
            var image = new CircleImage
            {
                Margin = new Thickness(10),
                HeightRequest = 60,
                BorderThickness = 0.1f,
                BorderColor = Color.DimGray,
                Aspect = Aspect.AspectFill
            };
            image.SetBinding(Image.SourceProperty, "TempImagePath");
            // The width follows the image's own height, so the 60-unit height gives a square, and
            // the thumbnail stays round.
            image.SetBinding(VisualElement.WidthRequestProperty, new Binding("Height", source: image));

            var tap = new TapGestureRecognizer();
            // The binding source is the page, because each item's binding context is the
            // attachment rather than the view model.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewAttachmentCommand", source: this));
            // The "." path passes the attachment itself as the parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            image.GestureRecognizers.Add(tap);

            return image;
        }
    }
}
