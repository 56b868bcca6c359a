/*
 * Code-behind that builds this BaseContentPage from its XAML, compiled ahead at build time.
 */
using Xamarin.Forms.Xaml;

namespace DralaTec.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsPage : UIComponents.BaseContentPage
	{
		public SettingsPage()
		{
			InitializeComponent();
		}
	}
}
