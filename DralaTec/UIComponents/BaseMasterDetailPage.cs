/*
 * Master-detail page that hides the navigation bar when it is shown inside a NavigationPage.
 */
using Xamarin.Forms;

namespace DralaTec.UIComponents
{

    public class BaseMasterDetailPage : MasterDetailPage
    {
        public BaseMasterDetailPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
