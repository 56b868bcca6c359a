/*
 * View model bound to a page, with no behaviour beyond the base class.
 */
using Xamarin.Forms;

namespace DralaTec.ViewModels
{
    public class QuickGlanceViewModel : DralaTec.DataFramework.ViewModelBase
    {
        public QuickGlanceViewModel(Page p) : base(p)
        {
        }
    }
}
