/*
 * Lets the user walk a tree of HierarchicalObject records inside a modal page and pick one,
 * handing its ID back through a callback. Setting CurrentData loads that node's children into
 * DataList, fetched through the IHierarchyPopulator and kept in a per-parent cache.
 * CurrentDataList acts as a back stack of the nodes above the current one: navigating pushes onto
 * it, Previous pops from it, and Search or Reset clear it. Selecting an item either closes the
 * modal and reports its ID, or drills into it when it has children.
 */
using DralaTec.DataFramework;
using DralaTec.Interfaces;
using DralaTec.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
namespace DralaTec.ViewModels
{
    public class HierarchySelectorViewModel : ViewModelBase
    {
        IHierarchyPopulator Populator;

        List<HierarchicalObject> dataList;
        public List<HierarchicalObject> DataList
        {
            get => dataList;
            set => SetProperty(ref dataList, value);
        }

        /// <summary>
        /// Child lists keyed by parent ObjectID, with Guid.Empty standing for the root (a null
        /// CurrentData); nothing in this class removes entries, so a parent's children are fetched
        /// from the populator at most once through this setter.
        /// </summary>
        Dictionary<Guid, List<HierarchicalObject>> Cache = new Dictionary<Guid, List<HierarchicalObject>>();
        public ObservableCollection<HierarchicalObject> CurrentDataList { get; private set; }
        HierarchicalObject currentData;
        public HierarchicalObject CurrentData
        {
            get => currentData;
            set
            {
                SetProperty(ref currentData, value);

                // Revisiting a node reuses its cached list; only a miss calls PopulateByParentID,
                // passing the raw nullable ID so the root is requested with null.
                if (Cache.ContainsKey(value?.ObjectID ?? Guid.Empty))
                {
                    DataList = Cache[value?.ObjectID ?? Guid.Empty];
                }
                else
                {
                    Cache[value?.ObjectID ?? Guid.Empty] = Populator.PopulateByParentID(value?.ObjectID, AdditionalParameterID, SelectLogical, SelectPhysical, ObjectTypeName);
                    DataList = Cache[value?.ObjectID ?? Guid.Empty]; 
                }
            }
        }
        Action<Guid?> Callback;
        string ObjectTypeName = string.Empty;
        bool SelectLogical, SelectPhysical;
       Guid? AdditionalParameterID;

		Command removeCommand;
        public Command RemoveCommand => removeCommand ?? (removeCommand = new Command(() => ExecuteRemoveCommand()));
        Command previousCommand;
        public Command PreviousCommand => previousCommand ?? (previousCommand = new Command(() => ExecutePreviousCommand()));
        Command searchCommand;
        public Command SearchCommand => searchCommand ?? (searchCommand = new Command(keyword => ExecuteSearchCommand(keyword as string)));
        Command resetCommand;
        public Command ResetCommand => resetCommand ?? (resetCommand = new Command(ExecuteResetCommand));
        Command<Guid?> navigateCommand;
        public Command<Guid?> NavigateCommand => navigateCommand ?? (navigateCommand = new Command<Guid?>(ExecuteNavigateCommand));

        /// <summary>
        /// Populator and the filter fields must be assigned before CurrentData, because the
        /// CurrentData setter immediately calls the populator with them.
        /// </summary>
        public HierarchySelectorViewModel(Page p, string title, HierarchicalObject obj, Guid? additionalParameterID, IHierarchyPopulator hierarchyPopulator, Action<Guid?> callback, string objectTypeName, bool selectLogical, bool selectPhysical) : base(p)
        {
            Title = title;
            Populator = hierarchyPopulator;
           
            Callback = callback;
            ObjectTypeName = objectTypeName;
            SelectLogical = selectLogical;
            SelectPhysical = selectPhysical;
            AdditionalParameterID = additionalParameterID;
            CurrentData = obj;
            CurrentDataList = new ObservableCollection<HierarchicalObject>();
        }

        /// <summary>
        /// Clearing the selection: closes the modal and reports null to the caller.
        /// </summary>
        private async void ExecuteRemoveCommand()
        {
            IsBusy = true;
            await page.Navigation.PopModalAsync();

			if (Callback != null)
			{
				Callback(null);
			}

        }
        private async void ExecutePreviousCommand()
        {
            IsBusy = true;
            await Task.Run(() =>
            {
                // Pops the back stack; e.g. after root→A→B the stack is [null, A], so Previous
                // makes A current and leaves [null]. With an empty stack nothing changes.
                if (CurrentDataList.Count > 0)
                {
                    CurrentData = CurrentDataList[CurrentDataList.Count - 1];
                    CurrentDataList.RemoveAt(CurrentDataList.Count - 1);
                }
                IsBusy = false;
            });
        }
        public async void ExecuteSearchCommand(string keyword)
        {
            IsBusy = true;
            await Task.Run(() =>
            {
                // A search result is a flat list rather than a level of the tree, so the back
                // stack is discarded.
                CurrentDataList.Clear();
                DataList = Populator.PopulateBySearch(keyword, CurrentData?.ObjectID, AdditionalParameterID, ObjectTypeName, SelectLogical, SelectPhysical);
                IsBusy = false;
            });
        }
        public async void ExecuteResetCommand()
        {
            IsBusy = true;
            await Task.Run(() =>
            {
                CurrentDataList.Clear();
                // Setting CurrentData to null loads the root through the cache, then DataList is
                // replaced by a fresh root fetch that bypasses the cache.
                CurrentData = null;
                DataList = Populator.PopulateByParentID(null, AdditionalParameterID, SelectLogical, SelectPhysical, ObjectTypeName);
                IsBusy = false;
            });
        }
        public async void ExecuteNavigateCommand(Guid? objectID)
        {
            IsBusy = true;
            await Task.Run(() =>
            {
                // Pushes the current node before moving down; if no item in DataList has the ID,
                // Find yields null and the root level is shown.
                CurrentDataList.Add(CurrentData);
                CurrentData = DataList.Find(l => l.ObjectID == objectID);
            });
            IsBusy = false;
        }

        public async void ExecuteItemSelectedCommand(HierarchicalObject ho)
        {
            if (ho != null)
            {
                await Task.Run(() =>
                {
                    // Selectable items end the dialog; non-selectable items with children open
                    // their level; any other item is ignored.
                    if (ho.IsSelectable == true)
                    {
                        //Call back on main thread, for some reason (update label text) isn't working when called in the background
                        Device.BeginInvokeOnMainThread(() => 
                        {
                            page.Navigation.PopModalAsync();
                            Callback(ho?.ObjectID);
                        });
                    }
                    else if (ho.HasChild == true)
                    {
                        ExecuteNavigateCommand(ho.ObjectID);
                    }
                });
            }
        }
    }
}
