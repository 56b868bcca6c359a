using DralaTec.Common;
using DralaTec.Models;
using DralaTec.UIComponents;
using DralaTec.ViewModels;
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DralaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CaseDetailPage : BaseContentPage
    {
        public CaseDetailPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds one round thumbnail per attachment; each item's binding context is the
        /// attachment, so the command binding must reach back to the page.
        /// </summary>
        private DataTemplate CreateAttachmentTemplate()
        {
            return new DataTemplate(() =>
            {
                var image = new CircleImage();
                image.SetBinding(Image.SourceProperty, "TempImagePath");
                image.Margin = new Thickness(10);
                image.HeightRequest = 60;
                // Width follows the rendered Height, not HeightRequest, so the circle stays square
                // after layout.
                image.SetBinding(VisualElement.WidthRequestProperty, new Binding("Height", source: image));
                image.BorderThickness = 0.1f;
                image.BorderColor = Color.DimGray;
                image.Aspect = Aspect.AspectFill;

                var tap = new TapGestureRecognizer();
                // Source is the page, so the command resolves on the page's view model rather than
                // the attachment.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewAttachmentCommand", source: this));
                // "." passes the tapped attachment itself as the command parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                image.GestureRecognizers.Add(tap);

                return image;
            });
        }
    }
}
