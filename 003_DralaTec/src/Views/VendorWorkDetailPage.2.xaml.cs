namespace DralaTec.Views
{
    using DralaTec.UIComponents;
    using ImageCircle.Forms.Plugin.Abstractions;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class VendorWorkDetailPage : DralaTec.UIComponents.BaseContentPage
    {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private DralaTec.UIComponents.BaseContentPage workDetailPage;

        private void __InitComponentRuntime()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(VendorWorkDetailPage));
            workDetailPage = this.FindByName<DralaTec.UIComponents.BaseContentPage>("workDetailPage");
        }

        /// <summary>
        /// Each call builds a fresh view for one attachment item.
        /// </summary>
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
            // Width follows the image's own rendered Height, so the thumbnail stays square and the
            // circle is not stretched into an oval; before layout Height is -1, so width settles
            // only after the first measure.
            image.SetBinding(VisualElement.WidthRequestProperty, new Binding("Height", source: image));

            var tap = new TapGestureRecognizer();
            // Bound to the page's BindingContext, not the image's, because the image's context is
            // the attachment item, which has no ViewAttachmentCommand.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewAttachmentCommand", source: this));
            // Passes the attachment item itself so the command knows which one was tapped.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            image.GestureRecognizers.Add(tap);

            return image;
        }
    }
}
