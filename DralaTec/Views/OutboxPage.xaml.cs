/*
 * Page code-behind that builds its compiled XAML, then creates a view model tied to this page and
 * binds to it.
 */
using DralaTec.UIComponents;
using DralaTec.ViewModels;
using Xamarin.Forms.Xaml;

namespace DralaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OutboxPage : BaseContentPage
    {
        private OutboxViewModel outboxViewModel;

        public OutboxPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so bindings attach to existing controls; the field
            // and BindingContext share one view model instance.
            BindingContext = outboxViewModel = new OutboxViewModel(this);
        }
    }
}
