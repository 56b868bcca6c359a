/*
 * Carousel page for a case request. The constructor makes round thumbnails for the attachment
 * gallery, wires their taps to the view model's ViewAttachmentCommand, then sets a new
 * CaseRequestViewModel as binding context. Page changes refresh the view model's title, and the
 * hardware back button is handed to the view model. The parameterless constructor starts from a
 * newly created case.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DralaTec.UIComponents;
using DralaTec.ViewModels;

using DralaTec.Models;





namespace DralaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CaseRequestPage : BaseCarouselPage
    {
        private CaseRequestViewModel caseRequestViewModel;


        public CaseRequestPage(OMCase _case)
        {
            InitializeComponent();

            attachmentGallery.ItemTemplate = new DataTemplate(() =>
            {
                var image = new ImageCircle.Forms.Plugin.Abstractions.CircleImage()
                {
                    BorderThickness = 0.1f,
                    BorderColor = Color.DimGray,
                    Aspect = Aspect.AspectFill,
                    StyleId = "image",
                    Margin = 2,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HeightRequest = 50,
                };

                image.SetBinding(Image.SourceProperty, new Binding("TempImagePath"));
                // Width follows the image's own Height, so each thumbnail stays as wide as it is
                // tall.
                image.SetBinding(ImageCircle.Forms.Plugin.Abstractions.CircleImage.WidthRequestProperty, new Binding("Height", source: image));
                var tap = new TapGestureRecognizer();
                // The source is the page, so the command comes from the page's view model, not
                // from the gallery item.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewAttachmentCommand", source: this));
                // "." passes the bound attachment item itself as the command parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                image.GestureRecognizers.Add(tap);
                return image;
            });
            BindingContext = caseRequestViewModel = new CaseRequestViewModel(this, _case);

            DLToolkit.Forms.Controls.FlowListView.Init();
        }

        public CaseRequestPage() : this(OMCase.CreateNewCase())
        {
        }

        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();
            // Guards calls made before the constructor assigns the view model.
            if (caseRequestViewModel != null)
            {
                caseRequestViewModel.UpdateTitle();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            caseRequestViewModel.ExecuteBackCommand();
            // Returning true marks the press as handled, so the default back navigation does not
            // run.
            return true;
        }
    }
}
