/*
 * View model that passes its page to ViewModelBase and adds nothing else.
 */
using DralaTec.DataFramework;
using Xamarin.Forms;

namespace DralaTec.ViewModels
{
    public class SampleViewModel : ViewModelBase
    {
        public SampleViewModel(Page p) : base(p)
        {
        }
    }
}
