/*
 * Shows a location picker whose view model, built with this page and every selection option,
 * serves as the binding context and also handles the back button.
 */
using DralaTec.Common;
using System;
using Xamarin.Forms.Xaml;
using DralaTec.ViewModels;
using DralaTec.Models;
using DralaTec.UIComponents;

namespace DralaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationSelectorPage : BaseContentPage
    {
        LocationSelectorViewModel locationSelectorViewModel;

		public LocationSelectorPage (
			string title,
			OMLocation selectedLocation,
			LocationHierarchyPopulator populator,
			Action<Guid?, decimal?, decimal?> callback,
			string objectTypeName,
            bool selectLogical,
			bool selectPhysical,
            bool suggestionEnabled)
		{
			InitializeComponent ();

			// The same view model instance is stored in the field so the back-button override can
			// reach it.
			this.BindingContext = locationSelectorViewModel =
			new LocationSelectorViewModel(
				this,
				title,
				selectedLocation, 
				populator, 
				callback,
				objectTypeName,
                selectLogical,
                selectPhysical,
                suggestionEnabled);
		}

        protected override bool OnBackButtonPressed()
        {
			locationSelectorViewModel.ExecuteBackCommand();
            // Returning true tells Xamarin.Forms the press is handled, so it does not pop the page
            // itself and leaves any navigation to the view model's back command.
            return true;
        }
    }
}
