/*
 * View model bound to a page, with no behaviour beyond the base class.
 */
using Xamarin.Forms;

namespace DralaTec.ViewModels
{
    public class SettingsViewModel : DralaTec.DataFramework.ViewModelBase
    {
        public SettingsViewModel(Page p) : base (p)
        {
        }
    }
}
