using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DralaTec.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CaseRequestPage : UIComponents.BaseCarouselPage
	{
		public CaseRequestPage()
		{
			InitializeComponent();

			// This template is built but never assigned to any list, so it has no effect on the
			// page.
			var MountingEquipmentItemTemplate = new DataTemplate(() =>
			{

				var image = new Image();
				image.SetBinding(Image.SourceProperty, new Binding("TempImagePath"));
				image.Aspect = Aspect.AspectFill;
				image.VerticalOptions = LayoutOptions.Fill;
				image.Margin = 1;

				return image;
			});

			imageListView.ItemTemplate = new DataTemplate(() =>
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
				// Width is bound to the image's own rendered Height, so with HeightRequest 50 the
				// thumbnail stays square and the circle is not squashed into an oval.
				image.SetBinding(ImageCircle.Forms.Plugin.Abstractions.CircleImage.WidthRequestProperty, new Binding("Height", source: image));
				return image;
			});
		}
	}
}
