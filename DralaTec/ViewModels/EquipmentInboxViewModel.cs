/*
 * Backs an equipment inbox. Searches run OfflineService.Instance.GetAllEquipments on a background
 * task and publish the result on the main thread as a new Equipments collection. Picking an item
 * opens its detail page modally.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DralaTec.DataFramework;
using DralaTec.Models;
using DralaTec.Resources;
using Xamarin.Forms;
using DralaTec.Common;
using DralaTec.Views;

namespace DralaTec.ViewModels
{
    public class EquipmentInboxViewModel : ViewModelBase
    {
        private ObservableCollection<OMEquipment> equipments = new ObservableCollection<OMEquipment>();
        public ObservableCollection<OMEquipment> Equipments { get { return equipments; } set { SetProperty(ref equipments, value); } }

        private OMEquipment selectedEquipment;
        public OMEquipment SelectedEquipment
        {
            get { return selectedEquipment; }
            set
            {
                SetProperty(ref selectedEquipment, value);
                // Setting null stops here, so the reset below passes back through this setter
                // without opening another page. Clearing the selection lets the same item be
                // tapped again.
                if (selectedEquipment == null) return;
                IsBusy = true;
                Task.Factory.StartNew(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        page.Navigation.PushModalAsync(new EquipmentDetailPage(value));
                        SelectedEquipment = null;
                        IsBusy = false;
                    });
                });
            }
        }

        public EquipmentInboxViewModel(Page p) : base(p)
        {
            Title = DisplayableResources.Module_EquipmentInbox;
        }

        private Command searchEquipmentCommand;
        public Command SearchEquipmentCommand { get { return searchEquipmentCommand ?? (searchEquipmentCommand = new Command<string>(ExecuteSearchEquipmentCommand)); } }
        private void ExecuteSearchEquipmentCommand(string keyword)
        {
            // Only the Clear call depends on this check; the search below always runs, even for an
            // empty keyword. Equipments starts empty, so the first search can clear it too.
            if (string.IsNullOrEmpty(keyword))
                Equipments.Clear();
                // A search started while another is running is dropped, after any Clear above has
                // already run.
                if (IsBusy) return;
                IsBusy = true;
                Task.Factory.StartNew(() =>
                {
                var list = OfflineService.Instance.GetAllEquipments(keyword);
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The whole collection is replaced rather than filled, so views see one
                    // property change instead of one change per item.
                    Equipments = new ObservableCollection<OMEquipment>(list);
                    IsBusy = false;
                });
            });
        }
    }
}
