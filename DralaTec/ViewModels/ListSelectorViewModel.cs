/*
 * Drives a modal picker over any list of items. A search filters the original items and Reset
 * restores them. Choosing an item closes the modal and passes the item to the caller's callback,
 * while Remove closes it and passes null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DralaTec.DataFramework;
using DralaTec.Models;
using Xamarin.Forms;

namespace DralaTec.ViewModels
{
    public class ListSelectorViewModel : ViewModelBase
    {
        /// <summary>
        /// The full list given at construction; searches always filter this list, never the current
        /// Items.
        /// </summary>
        public IEnumerable OriginalItems { get => originalItems; set => SetProperty(ref originalItems, value); }
        private IEnumerable originalItems;

        public IEnumerable Items { get => items; set => SetProperty(ref items, value); }
        private IEnumerable items;

        public object SelectedItem
        {
            get => selectedItem;
            set
            {
                SetProperty(ref selectedItem, value);
                if (selectedItem == null) return;
                // Setting null returns early, so the reset to null after the callback does not
                // fire it again.
                Device.BeginInvokeOnMainThread(() =>
                {
                    page.Navigation.PopModalAsync();
                    Callback.Invoke(value);
                    SelectedItem = null;
                });
            }
        }
        private object selectedItem;

        private Action<object> Callback;

        public ListSelectorViewModel(Page p, string title, IEnumerable items, Action<object> callback) : base(p)
        {
            Title = title;
            Callback = callback;
            OriginalItems = Items = items;
        }

        Command removeCommand;
        public Command RemoveCommand { get => removeCommand ?? (removeCommand = new Command(() => { ExecuteRemoveCommand(); })); }

        private async void ExecuteRemoveCommand()
        {
            IsBusy = true;
            await page.Navigation.PopModalAsync();
            Callback?.Invoke(null);
        }

        Command searchCommand;
        public Command SearchCommand { get => searchCommand ?? (searchCommand = new Command((keyword) => { ExecuteSearchCommand(keyword as string); })); }

        public async void ExecuteSearchCommand(string keyword)
        {
            IsBusy = true;
            await Task.Run(() =>
            {
                var items = OriginalItems.Cast<object>();
                // Persistent objects match on ObjectName or ObjectNumber and strings on their
                // text, both ignoring case; any other item always passes. For example, keyword
                // "pu" keeps an object named "Pump". A null keyword or a null name throws inside
                // the test, and the item is dropped.
                items = items.Where(obj =>
                {
                    try
                    {
                        return obj is OMPersistentObject ? ((OMPersistentObject)obj).ObjectName.ToLower().Contains(keyword.ToLower()) || ((OMPersistentObject)obj).ObjectNumber.ToLower().Contains(keyword.ToLower())
                        : !(obj is string) || ((string)obj).ToLower().Contains(keyword.ToLower());
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }).ToList();
                Items = items;
                IsBusy = false;
            });
        }

        Command resetCommand;
        public Command ResetCommand { get => resetCommand ?? (resetCommand = new Command(ExecuteResetCommand)); }

        public async void ExecuteResetCommand()
        {
            IsBusy = true;
            await Task.Run(() =>
            {
                // Items points back at the original list itself, not at a copy.
                Items = OriginalItems;
                IsBusy = false;
            });
        }
    }
}
