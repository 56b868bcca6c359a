using Xamarin.Forms.Xaml;

namespace DralaTec.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QuickGlancePage : UIComponents.BaseContentPage
	{
		public QuickGlancePage()
		{
			// InitializeComponent builds the page from QuickGlancePage.xaml; the x:Class there
			// must stay DralaTec.Views.QuickGlancePage.
			InitializeComponent();
		}
	}
}
