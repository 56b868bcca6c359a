using System.CodeDom.Compiler;
using DralaTec.UIComponents;
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms;

namespace DralaTec.Views
{
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views/Work/WorkDetailPage.xaml")]
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class WorkDetailPage : BaseContentPage
	{
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private BaseContentPage workDetailPage;
    
		private void __InitComponentRuntime()
		{
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(WorkDetailPage));
			workDetailPage = this.FindByName<BaseContentPage>("workDetailPage");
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
				image.SetBinding(VisualElement.WidthRequestProperty, new Binding("Height", source: image));

				var tap = new TapGestureRecognizer();
				tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewAttachmentCommand", source: workDetailPage));
				tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
				image.GestureRecognizers.Add(tap);

				return image;
			});
		}
	}
}
