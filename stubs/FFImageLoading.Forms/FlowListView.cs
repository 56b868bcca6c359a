// Stand-in for DLToolkit.Forms.Controls.FlowListView (NuGet package DLToolkit.Forms.Controls.FlowListView).
// The app only calls Init(), which in the package merely makes sure the assembly is loaded and kept.
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public class FlowListView : ListView
    {
        public static void Init()
        {
        }
    }
}
