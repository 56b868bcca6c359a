/*
 * Drives a modal location picker that browses a location hierarchy level by level, searches it by
 * keyword, and can suggest nearby locations from the device position. Each browse or search result
 * becomes a LocationSelectorLevel on LocationStack, and the top of the stack is the level on view.
 * After each change the view model raises change notices for the stack, CurrentLevel and
 * SuggestionVisible, since none of them notify by themselves. The constructor loads the first
 * level at once. Picking a selectable item, or removing the selection, reports through Callback
 * and then closes the modal page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using DralaTec.Common;
using DralaTec.DataFramework;
using DralaTec.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DralaTec.ViewModels
{
    public class LocationSelectorViewModel : ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Supplies every list shown: children of a parent, keyword search results and nearby
        /// suggestions. Each query is run on a pool thread.
        /// </summary>
        public LocationHierarchyPopulator Populator { get; private set; }

        /// <summary>
        /// Receives the chosen location ID with the last latitude and longitude read from the
        /// device, or three nulls when the selection is removed.
        /// </summary>
        public Action<Guid?, decimal?, decimal?> Callback { get; private set; }

        /// <summary>
        /// Passed to every Populator query together with SelectLogical and SelectPhysical, so
        /// browse, search and suggestion lists are filtered alike.
        /// </summary>
        public string ObjectTypeName { get; private set; }

        public bool SelectLogical { get; private set; }

        public bool SelectPhysical { get; private set; }

        /// <summary>
        /// Gates SuggestionVisible, so when false NavigateAsync and ResetAsync do not fetch
        /// suggestions.
        /// </summary>
        public bool SuggestionEnabled { get; private set; }

        /// <summary>
        /// Starts as the location passed in. While it is non-null SuggestionVisible stays false;
        /// here only ResetAsync clears it.
        /// </summary>
        private OMLocation selectedLocation;
        public OMLocation SelectedLocation
        {
            get => this.selectedLocation;
            set => this.SetProperty(ref this.selectedLocation, value);
        }

        private bool suggestionExpanded;
        /// <summary>
        /// Starts true, and PopulateLocationSuggestionCommand refreshes suggestions only while it
        /// is true.
        /// </summary>
        public bool SuggestionExpanded
        {
            get => this.suggestionExpanded;
            set => this.SetProperty(ref this.suggestionExpanded, value);
        }

        private string suggestionError;
        /// <summary>
        /// Starts as the no-records text. It is emptied once at least one suggestion is found, or
        /// set to a location error message.
        /// </summary>
        public string SuggestionError
        {
            get => this.suggestionError;
            set => this.SetProperty(ref this.suggestionError, value);
        }

        /// <summary>
        /// Set only by PopulateLocationSuggestion. It stays null until a position is read and goes
        /// back to null when the device returns no position.
        /// </summary>
        public decimal? Latitude { get; private set; }

        public decimal? Longitude { get; private set; }

        /// <summary>
        /// Replaced rather than changed in place, so the view learns of new suggestions only from
        /// the explicit change notice. It is null when no position was read.
        /// </summary>
        public ObservableCollection<HierarchicalObject> LocationSuggestions { get; set; }

        /// <summary>
        /// Browse history: each navigation pushes a level, Previous pops one, and search and reset
        /// clear it. It is a plain stack, so every change is announced by hand.
        /// </summary>
        public Stack<LocationSelectorLevel> LocationStack { get; set; }

        #endregion

        #region Commands

        public Command RemoveCommand { get; private set; }

        public Command PreviousCommand { get; private set; }

        public Command<string> SearchCommand { get; private set; }

        public Command ResetCommand { get; private set; }

        public Command<Guid?> NavigateCommand { get; private set; }

        public Command<HierarchicalObject> SelectCommand { get; private set; }

        public Command PopulateLocationSuggestionCommand { get; private set; }

        #endregion

        #region Constructor(s)

        public LocationSelectorViewModel(Page p,
                                         string title,
                                         OMLocation selectedLocation,
                                         LocationHierarchyPopulator populator,
                                         Action<Guid?, decimal?, decimal?> callback,
                                         string objectTypeName,
                                         bool selectLogical,
                                         bool selectPhysical,
                                         bool suggestionEnabled)
            : base(p)
        {
            this.Title = title;
            this.Populator = populator;
            this.Callback = callback;
            this.ObjectTypeName = objectTypeName;
            this.SelectLogical = selectLogical;
            this.SelectPhysical = selectPhysical;
            this.SuggestionEnabled = suggestionEnabled;
            this.selectedLocation = selectedLocation;
            this.suggestionExpanded = true;
            this.suggestionError = Resources.DisplayableResources.NoRecords;
            this.LocationSuggestions = new ObservableCollection<HierarchicalObject>();
            this.LocationStack = new Stack<LocationSelectorLevel>();

            // Each command below wraps one async method the same way. IsBusy is raised, any
            // exception is swallowed and shown as a generic alert on the main thread, and IsBusy
            // is lowered afterwards either way.
            this.RemoveCommand = new Command(async () =>
            {
                IsBusy = true;

                try
                {
                    await this.RemoveAsync();
                }
                catch (Exception exc)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        page.DisplayAlert(Resources.Errors.Error, Resources.Errors.Unknown_Error, Resources.DisplayableResources.Ok);

                        return;
                    });
                }

                IsBusy = false;

                return;
            });

            // Previous is synchronous, so it gets no busy flag or error handler.
            this.PreviousCommand = new Command(() => this.Previous());

            this.SearchCommand = new Command<string>(async keyword =>
            {
                IsBusy = true;

                try
                {
                    await this.SearchAsync(keyword);
                }
                catch (Exception exc)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        page.DisplayAlert(Resources.Errors.Error, Resources.Errors.Unknown_Error, Resources.DisplayableResources.Ok);

                        return;
                    });
                }

                IsBusy = false;

                return;
            });

            this.ResetCommand = new Command(async () =>
            {
                IsBusy = true;

                try
                {
                    await this.ResetAsync();
                }
                catch (Exception exc)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        page.DisplayAlert(Resources.Errors.Error, Resources.Errors.Unknown_Error, Resources.DisplayableResources.Ok);

                        return;
                    });
                }

                IsBusy = false;

                return;
            });

            this.NavigateCommand = new Command<Guid?>(async locationID =>
            {
                IsBusy = true;

                try
                {
                    await this.NavigateAsync(locationID);
                }
                catch (Exception exc)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        page.DisplayAlert(Resources.Errors.Error, Resources.Errors.Unknown_Error, Resources.DisplayableResources.Ok);

                        return;
                    });
                }

                IsBusy = false;

                return;
            });

            this.SelectCommand = new Command<HierarchicalObject>(async item =>
            {
                IsBusy = true;

                try
                {
                    await this.SelectAsync(item);
                }
                catch (Exception exc)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        page.DisplayAlert(Resources.Errors.Error, Resources.Errors.Unknown_Error, Resources.DisplayableResources.Ok);

                        return;
                    });
                }

                IsBusy = false;

                return;
            });

            this.PopulateLocationSuggestionCommand = new Command(() =>
            {
                // Collapsing the suggestion panel makes this command do nothing until it is
                // expanded again.
                if (this.SuggestionExpanded) this.PopulateLocationSuggestion();

                return;
            });

            // Loads the first level: the children of the preset location, or the top of the
            // hierarchy when none is given (a null location queries PopulateByParentID(null,
            // ...)). The handler is async, so the constructor returns before the level is ready.
            this.NavigateCommand.Execute(selectedLocation?.ObjectID);
        }

        #endregion

        /// <summary>
        /// Null before the first level is pushed, which can happen while the constructor's
        /// navigation is still loading.
        /// </summary>
        public LocationSelectorLevel CurrentLevel => this.LocationStack.Count > 0 ? this.LocationStack.Peek() : null;

        /// <summary>
        /// True only while nothing is selected and the user has not gone below the first level.
        /// After NavigateAsync into a child, for example, the stack holds two levels and the
        /// suggestions hide.
        /// </summary>
        public bool SuggestionVisible => this.SuggestionEnabled && this.SelectedLocation == null && this.LocationStack.Count <= 1;

        public async Task RemoveAsync()
        {
            // The nulls tell the receiver that the location was cleared. The callback runs on a
            // pool thread and is awaited before the modal page closes.
            if (this.Callback != null) await Task.Run(() => this.Callback.Invoke(null, null, null));

            await this.page.Navigation.PopModalAsync();

            return;
        }

        public void Previous()
        {
            // The bottom level is never popped, so once loaded there is always a level to show.
            // With one level this does nothing.
            if (this.LocationStack.Count > 1)
            {
                this.LocationStack.Pop();

                this.OnPropertyChanged("LocationStack");
                this.OnPropertyChanged("CurrentLevel");
                this.OnPropertyChanged("SuggestionVisible");
            }

            return;
        }

        public async Task SearchAsync(string keyword)
        {
            await Task.Run(() =>
            {
                List<HierarchicalObject> locations = this.Populator.PopulateBySearch(keyword, null, null, this.ObjectTypeName, this.SelectLogical, this.SelectPhysical);

                // The level keeps the keyword and a null parent ID, which marks it as a search
                // result rather than a browse level.
                var level = new LocationSelectorLevel(null, keyword, locations);

                // A search replaces the whole browse history with a single result level, so
                // Previous cannot go back from it; a search that fails leaves the history as it
                // was.
                this.LocationStack.Clear();
                this.LocationStack.Push(level);

                return;
            });

            this.OnPropertyChanged("LocationStack");
            this.OnPropertyChanged("CurrentLevel");
            this.OnPropertyChanged("SuggestionVisible");

            return;
        }

        public async Task ResetAsync()
        {
            // With the selection cleared and the stack emptied, SuggestionVisible becomes true
            // whenever suggestions are enabled.
            this.SelectedLocation = null;
            this.LocationStack.Clear();

            if (this.SuggestionVisible) this.PopulateLocationSuggestion();

            // Pushes the top-level list onto the empty stack, leaving it with exactly one level.
            await this.NavigateAsync(null);

            this.OnPropertyChanged("LocationStack");
            this.OnPropertyChanged("CurrentLevel");
            this.OnPropertyChanged("SuggestionVisible");

            return;
        }

        public async Task NavigateAsync(Guid? locationID)
        {
            // Suggestions load only when the stack is empty, so browsing deeper does not query the
            // device position again. The call is not awaited and finishes on its own.
            if (this.SuggestionVisible && this.LocationStack.Count == 0) this.PopulateLocationSuggestion();

            List <HierarchicalObject> locations = new List<HierarchicalObject>();

            await Task.Run(() =>
            {
                locations = this.Populator.PopulateByParentID(locationID, null, this.SelectLogical, this.SelectPhysical, this.ObjectTypeName);

                return;
            });

            // The level is pushed only after the query returns, so a failing query leaves the
            // stack unchanged.
            this.LocationStack.Push(new LocationSelectorLevel(locationID, null, locations));

            this.OnPropertyChanged("LocationStack");
            this.OnPropertyChanged("CurrentLevel");
            this.OnPropertyChanged("SuggestionVisible");

            return;
        }

        public async Task SelectAsync(HierarchicalObject location)
        {
            // A null item is ignored.
            if (location != null)
            {
                // A selectable item ends the picker even if it also has children. An item that is
                // neither selectable nor a parent does nothing.
                if (location.IsSelectable.GetValueOrDefault())
                {
                    // Latitude and Longitude are whatever the last suggestion lookup read. They
                    // are null if no lookup ran or none found a position.
                    if (this.Callback != null) await Task.Run(() => this.Callback.Invoke(location.ObjectID, this.Latitude, this.Longitude));

                    await this.page.Navigation.PopModalAsync();
                }
                else if (location.HasChild.GetValueOrDefault()) await this.NavigateAsync(location.ObjectID);
            }

            return;
        }

        #region Private Method(s)

        /// <summary>
        /// Because this is async void, callers cannot await it and its exceptions never reach the
        /// command handlers. Every failure is turned into SuggestionError or an alert here.
        /// </summary>
        private async void PopulateLocationSuggestion()
        {
            try
            {
                Location position = null;

                // The token source lives only for this lookup and is disposed when the block ends.
                // The position request gives up after ten seconds.
                using (this.GetLocationCTS = new CancellationTokenSource())
                {
                    position = await Geolocation.GetLocationAsync(new GeolocationRequest
                    {
                        DesiredAccuracy = GeolocationAccuracy.High,
                        Timeout = TimeSpan.FromSeconds(10)
                    }, this.GetLocationCTS.Token);

                    if (position == null)
                    {
                        this.Latitude = null;
                        this.Longitude = null;
                    }
                    else
                    {
                        this.Latitude = (decimal)position.Latitude;
                        this.Longitude = (decimal)position.Longitude;
                    }
                }

                List<HierarchicalObject> locations = null;

                // Without a position nothing is queried and locations stays null.
                if (position != null)
                {
                    await Task.Run(() =>
                    {
                        // The radius comes from the current settings, with 150 used when none is
                        // set.
                        locations = this.Populator.PopulateByGeoLocation(this.ObjectTypeName,
                                                                         this.SelectLogical,
                                                                         this.SelectPhysical,
                                                                         this.Latitude.Value,
                                                                         this.Longitude.Value,
                                                                         OMFMSSetting.Current.ArcGISNearbyRadius ?? 150,
                                                                         5);
                        return;
                    });
                }

                if (locations == null) this.LocationSuggestions = null;
                else this.LocationSuggestions = new ObservableCollection<HierarchicalObject>(locations);

                this.OnPropertyChanged("LocationSuggestions");
                // An empty list and a missing position both show the no-records text.
                this.SuggestionError = (locations?.Count > 0) ? string.Empty : Resources.DisplayableResources.NoRecords;
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // The three location errors become inline messages rather than alerts, and
                // LocationSuggestions keeps its previous value.
                this.SuggestionError = Resources.Errors.Location_NotSupported;
            }
            catch (FeatureNotEnabledException fneEx)
            {
                this.SuggestionError = Resources.Errors.Location_NotEnabled;
            }
            catch (PermissionException pEx)
            {
                this.SuggestionError = Resources.Errors.Location_NotAllowed;
            }
            catch (Exception ex)
            {
                // Any other failure shows a generic alert, marshalled to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.page.DisplayAlert(Resources.Errors.Error,
                                           Resources.Errors.Unknown_Error,
                                           Resources.DisplayableResources.Ok);

                    return;
                });
            }

            return;
        }

        #endregion

        #region Cancellation Token Source(s)

        private CancellationTokenSource GetLocationCTS;

        #endregion
    }

    /// <summary>
    /// One page of the browse history: a snapshot of the listed items, plus the parent ID it was
    /// loaded for or the keyword that produced it. NavigateAsync fills only the ID and SearchAsync
    /// only the keyword.
    /// </summary>
    public class LocationSelectorLevel : ObservableCollection<HierarchicalObject>
    {
        public Guid? SelectedLocationID { get; private set; }

        public string Keyword { get; private set; }

        public LocationSelectorLevel(Guid? selectedLocationID, string keyword, IEnumerable<HierarchicalObject> collection) : base(collection)
        {
            this.SelectedLocationID = selectedLocationID;
            this.Keyword = keyword;

            return;
        }
    }
}
