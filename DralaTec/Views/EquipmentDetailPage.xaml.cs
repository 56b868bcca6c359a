/*
 * Shows one equipment item: the page builds its compiled XAML layout, then binds it to a view
 * model made from that item and the page.
 */
using Xamarin.Forms.Xaml;
using DralaTec.Models;
using DralaTec.UIComponents;
using DralaTec.ViewModels;

namespace DralaTec.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EquipmentDetailPage : BaseContentPage
	{
		EquipmentDetailViewModel equipmentDetailViewModel;

		public EquipmentDetailPage(OMEquipment equipment)
		{
			InitializeComponent();

			// The field keeps a typed reference to the same view model the bindings use.
			this.BindingContext = equipmentDetailViewModel = new EquipmentDetailViewModel(this, equipment);
		}
	}
}
