/*
 * Displays one work item: the page sets up the attachment gallery's item template, then gives the
 * work to a WorkDetailViewModel that becomes its binding context. Back-button presses go to the
 * view model, and each attachment thumbnail sends taps to the view model's ViewAttachmentCommand
 * along with that attachment.
 */
using DralaTec.ViewModels;
using DralaTec.Models;
using DralaTec.UIComponents;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ImageCircle.Forms.Plugin.Abstractions;

namespace DralaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkDetailPage : BaseContentPage
    {
        private WorkDetailViewModel workDetailViewModel;

        /// <summary>
        /// With no work given, a fresh one from OMWork.CreateNewWork is shown.
        /// </summary>
        public WorkDetailPage()
        : this(OMWork.CreateNewWork())
        {
        }

        public WorkDetailPage(OMWork work)
        {
            InitializeComponent();
            // The gallery builds its items from this template, so it is set before the binding
            // context brings the attachments.
            attachmentGallery.ItemTemplate = CreateAttachmentImageTemplate();
            BindingContext = workDetailViewModel = new WorkDetailViewModel(this, work);
        }

        protected override bool OnBackButtonPressed()
        {
            workDetailViewModel.ExecuteBackCommand();
            // Returning true suppresses the default pop, so leaving the page is left to the view
            // model's back command.
            return true;
        }

        private DataTemplate CreateAttachmentImageTemplate()
        {
            return new DataTemplate(() =>
            {
                var image = new CircleImage
                {
                    StyleId = "image",
                    Margin = new Thickness(10),
                    HeightRequest = 60,
                    BorderThickness = 0.1f,
                    BorderColor = Color.DimGray,
                    Aspect = Aspect.AspectFill
                };
                image.SetBinding(Image.SourceProperty, "TempImagePath");
                // Width tracks the rendered height, keeping each circular thumbnail square.
                image.SetBinding(VisualElement.WidthRequestProperty, new Binding("Height", source: image));

                var tap = new TapGestureRecognizer();
                // The command comes from the named element's binding context rather than the
                // item's, whose context is the attachment itself.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewAttachmentCommand", source: workDetailPage));
                // Binding to "." passes the tapped attachment as the command parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                image.GestureRecognizers.Add(tap);

                return image;
            });
        }
    }
}
