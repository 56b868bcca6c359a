/*
 * Code-behind for a compiled XAML page that binds a view-model created with a reference to the
 * page.
 */
using DralaTec.ViewModels;
using Xamarin.Forms.Xaml;

namespace DralaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentInboxPage : UIComponents.BaseContentPage
    {
        private EquipmentInboxViewModel equipmentInboxViewModel;

        public EquipmentInboxPage()
        {
            InitializeComponent();
            // The same view-model instance is kept in the field and used as the binding context.
            BindingContext = equipmentInboxViewModel = new EquipmentInboxViewModel(this);
        }
    }
}
