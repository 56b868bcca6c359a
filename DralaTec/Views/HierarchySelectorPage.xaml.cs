/*
 * Hosts a hierarchy picker whose view model does the work; the page only builds and binds it, then
 * forwards back presses and list taps to it.
 */
using System;
using DralaTec.Interfaces;
using DralaTec.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DralaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HierarchySelectorPage : UIComponents.BaseContentPage
    {
        HierarchySelectorViewModel heirarchySelectorViewModel;
        public HierarchySelectorPage(string title, IHierarchyPopulator populator, Models.HierarchicalObject currentObject, Guid? additionalParameterID, Action<Guid?> callback, string objectTypeName, bool selectLogical, bool selectPhysical)
        {
            InitializeComponent();

			// Kept in a field for the handlers below.
			BindingContext = heirarchySelectorViewModel = new HierarchySelectorViewModel(this, title, currentObject, additionalParameterID, populator, callback, objectTypeName, selectLogical, selectPhysical);
        }

        protected override bool OnBackButtonPressed()
        {
			heirarchySelectorViewModel.ExecuteBackCommand();
			// Returning true suppresses the default back navigation, leaving it to the view model.
			return true;
        }

        void DataList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
			// Items of another type reach the command as null.
			heirarchySelectorViewModel.ExecuteItemSelectedCommand(e.Item as Models.HierarchicalObject);
        }
    }
}
