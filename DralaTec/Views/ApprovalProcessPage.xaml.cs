/*
 * Builds the XAML page and gives it an ApprovalProcessViewModel, made from the given processes,
 * selection method and callback, as its binding context; the hardware back button is routed to
 * that view model.
 */
using DralaTec.Models;
using DralaTec.UIComponents;
using DralaTec.ViewModels;
using System.Collections.Generic;
using Xamarin.Forms.Xaml;

namespace DralaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApprovalProcessPage : BaseContentPage
    {
        ApprovalProcessViewModel approvalProcessViewModel;
        public ApprovalProcessPage(List<OMApprovalProcess> availableApprovalProcesses, CustomApprovalHierarchyLevelSelectionMethod customApprovalUserSelectionMethod, System.Action<OMApprovalProcess, List<OMCustomApprovalHierarchyLevel>> callBack)
        {
            InitializeComponent();
            
            // The field holds the same instance as the binding context, so OnBackButtonPressed
            // reaches this view model.
            BindingContext = approvalProcessViewModel = new ApprovalProcessViewModel(this, availableApprovalProcesses, customApprovalUserSelectionMethod, callBack);
        }

        protected override bool OnBackButtonPressed()
        {
            approvalProcessViewModel.ExecuteBackCommand();
            // Returning true marks the press as handled, so Xamarin.Forms does not pop the page
            // itself.
            return true;
        }
    }
}
