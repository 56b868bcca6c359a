/*
 * Holds one equipment item for a detail page, titling it with the item's ObjectNumber, or an empty
 * string when the item or its number is null.
 */
using DralaTec.DataFramework;
using DralaTec.Models;
using Xamarin.Forms;

namespace DralaTec.ViewModels
{
    public class EquipmentDetailViewModel : ViewModelBase
    {
        private OMEquipment equipment;

        public EquipmentDetailViewModel(Page p, OMEquipment equipment) : base(p)
        {
            Title = equipment?.ObjectNumber ?? "";
            Equipment = equipment;
        }
        public OMEquipment Equipment { get { return equipment; } set { SetProperty(ref equipment, value); } }
    }
}
