/*
 * Edits one attachment of a shared collection on a modal page. The page works on a copy made by a
 * JSON round trip, so changes stay off the original until Save swaps the original out of the
 * collection for the copy. Delete removes the original. Back closes at once when original and copy
 * serialize the same, and otherwise only after the user agrees to discard the changes.
 */
using System.Collections.ObjectModel;
using DralaTec.DataFramework;
using DralaTec.Models;
using DralaTec.Resources;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DralaTec.ViewModels
{
    public class AttachmentDetailViewModel : ViewModelBase
    {
        private OMAttachment originalAttachment;
        public OMAttachment OriginalAttachment { get { return originalAttachment; } set { SetProperty(ref originalAttachment, value); } }

        private OMAttachment attachment;
        public OMAttachment Attachment { get { return attachment; } set { SetProperty(ref attachment, value); } }

        private ObservableCollection<OMAttachment> attachments;
        public ObservableCollection<OMAttachment> Attachments { get { return attachments; } set { SetProperty(ref attachments, value); } }

        public AttachmentDetailViewModel(Page p, ObservableCollection<OMAttachment> attachments, OMAttachment attachment) : base(p)
        {
            // The attachment must not be null, since its Filename becomes the title.
            Title = attachment.Filename;
            Attachments = attachments;
            OriginalAttachment = attachment;
            Attachment = JsonConvert.DeserializeObject<OMAttachment>(JsonConvert.SerializeObject(attachment));
        }

        public async override void ExecuteBackCommand()
        {
            // Equal JSON means nothing was edited, so the short-circuit skips the confirmation
            // dialog; a No answer keeps the page open.
            var ok = JsonConvert.SerializeObject(OriginalAttachment) == JsonConvert.SerializeObject(Attachment) || await page.DisplayAlert(DisplayableResources.Confirm_Close, DisplayableResources.Unsaved_Changes_Discarded, DisplayableResources.Yes, DisplayableResources.No);
            if (ok) await page.Navigation.PopModalAsync();
        }

        Command deleteCommand;
        public Command DeleteCommand { get => deleteCommand ?? (deleteCommand = new Command(ExecuteDeleteCommand)); }

        private void ExecuteDeleteCommand()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (Attachments.Contains(OriginalAttachment)) Attachments.Remove(OriginalAttachment);
                page.Navigation.PopModalAsync();
            });
        }

        Command saveCommand;
        public Command SaveCommand { get => saveCommand ?? (saveCommand = new Command(ExecuteSaveCommand)); }

        private void ExecuteSaveCommand()
        {
            if (Attachments.Contains(OriginalAttachment)) Attachments.Remove(OriginalAttachment);
            // The edited copy goes to the end of the collection, not to the original's position,
            // and it is added even when the original was not in the collection.
            Attachments.Add(Attachment);
            page.Navigation.PopModalAsync();
        }
    }
}
