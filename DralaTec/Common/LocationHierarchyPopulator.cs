/*
 * Builds location lists for a hierarchy picker from the offline store, either below a parent, by
 * keyword, or near a point. Five delegates supplied at construction decide, on every call, the
 * child depth and which location types are excluded, included or unselectable. The by-parent path
 * passes them the parent location; the other paths pass null. Each path returns an empty list when
 * no user is signed in. Otherwise it asks OfflineService for the locations the session user may
 * access and maps each one to a HierarchicalObject with the same selectability rule.
 */
using DralaTec.Models;
using System;
using System.Collections.Generic;

namespace DralaTec.Common
{
    public class LocationHierarchyPopulator : Interfaces.IHierarchyPopulator
    {
        /// <summary>
        /// Each delegate receives the parent location, or null at the top level and for search and
        /// geo lookups. This lets the caller vary the rules from level to level.
        /// </summary>
        private Func<OMLocation, bool> DirectChildOnly;
        private Func<OMLocation, bool> NextLevelDirectChildOnly;
        private Func<OMLocation, List<string>> ExcludingLocationTypes;
        private Func<OMLocation, List<string>> IncludingLocationTypes;
        private Func<OMLocation, List<string>> NonSelectableLocationTypes;
        /// <summary>
        /// The delegates are stored as given. All five are invoked on every by-parent query, so
        /// none may be null.
        /// </summary>
        public LocationHierarchyPopulator(
            Func<OMLocation, bool> directChildOnly,
            Func<OMLocation, bool> nextLevelDirectChildOnly,
            Func<OMLocation, List<string>> excludingLocationTypes,
            Func<OMLocation, List<string>> includingLocationTypes,
            Func<OMLocation, List<string>> nonSelectableLocationTypes
            )
        {
            this.DirectChildOnly = directChildOnly;
            this.NextLevelDirectChildOnly = nextLevelDirectChildOnly;
            this.ExcludingLocationTypes = excludingLocationTypes;
            this.IncludingLocationTypes = includingLocationTypes;
            this.NonSelectableLocationTypes = nonSelectableLocationTypes;
        }

        public List<HierarchicalObject> PopulateByParentID(Guid? currentID, Guid? additionalParameterID, bool selectLogical, bool selectPhysical, string objectTypeName)
        {
            // Without a signed-in user the store is not queried at all.
            if (AppSession.User == null)
                return new List<HierarchicalObject>();

            // Parent
            OMLocation parentLocation = null;
            // With no currentID, parentLocation stays null, and the delegates see the top level.
            if (currentID != null)
            {
                parentLocation = OfflineService.Instance.GetLocationByID(currentID);
            }
            bool directChildOnly = DirectChildOnly(parentLocation);
            bool nextLevelDirectChildOnly = NextLevelDirectChildOnly(parentLocation);
            // A null list from a delegate becomes an empty one, so the Count and Exists checks
            // below need no null guard.
            List<string> excludingLocationTypes = ExcludingLocationTypes(parentLocation) ?? new List<string>();
            List<string> includingLocationTypes = IncludingLocationTypes(parentLocation) ?? new List<string>();
            List<string> nonSelectableLocationTypes = NonSelectableLocationTypes(parentLocation) ?? new List<string>();
            var locations = OfflineService.Instance.GetAccessibleLocations(AppSession.User, objectTypeName, currentID, directChildOnly, nextLevelDirectChildOnly, excludingLocationTypes, includingLocationTypes);
            List<HierarchicalObject> results = new List<HierarchicalObject>();
            foreach (OMLocation location in locations)
            {
                // A location is selectable when its type's InternalCode is not in the
                // non-selectable list and its kind is allowed: logical when IsPhysicalLocation is
                // not 1, physical when it is 1. For example, with selectLogical true and
                // selectPhysical false, a location whose IsPhysicalLocation is 1 is not
                // selectable. A location with no LocationType yields a null code, which matches
                // only a null entry in the list. HasChild is true only for the value 1.
                results.Add(new HierarchicalObject
                {
                    DisplayName = location.ObjectName,
                    Path = location.FullPath,
                    ObjectID = location.ObjectID,
                    ParentID = location.ParentID,
                    IsPhysical = location.IsPhysicalLocation,
                    HasChild = location.HasChild == 1,
                    IsSelectable = !(nonSelectableLocationTypes.Count > 0
                        && nonSelectableLocationTypes.Exists(x => x == location.LocationType?.InternalCode))
                    && ((selectLogical && location.IsPhysicalLocation != 1) || (selectPhysical && location.IsPhysicalLocation == 1))
                });
            }

            return results;
        }

        /// <summary>
        /// Finds accessible locations matching the keyword. The filter delegates get null, since no
        /// parent location is loaded here.
        /// </summary>
        public List<HierarchicalObject> PopulateBySearch(string keyword, Guid? parentID, Guid? additionalParameterID, string objectTypeName, bool selectLogical, bool selectPhysical)
        {
            if (AppSession.User == null)
                return new List<HierarchicalObject>();
            List<string> excludingLocationTypes = ExcludingLocationTypes(null) ?? new List<string>();
            List<string> includingLocationTypes = IncludingLocationTypes(null) ?? new List<string>();
            List<string> nonSelectableLocationTypes = NonSelectableLocationTypes(null) ?? new List<string>();
            // This overload of GetAccessibleLocations takes the keyword in place of the parent and
            // depth flags.
            var locations = OfflineService.Instance.GetAccessibleLocations(AppSession.User, objectTypeName, keyword, excludingLocationTypes, includingLocationTypes);
            List<HierarchicalObject> results = new List<HierarchicalObject>();
            foreach (OMLocation location in locations)
            {
                results.Add(new HierarchicalObject
                {
                    DisplayName = location.ObjectName,
                    Path = location.FullPath,
                    ObjectID = location.ObjectID,
                    ParentID = location.ParentID,
                    IsPhysical = location.IsPhysicalLocation,
                    HasChild = location.HasChild == 1,
                    IsSelectable = !(nonSelectableLocationTypes.Count > 0
                        && nonSelectableLocationTypes.Exists(x => x == location.LocationType?.InternalCode))
                    && ((selectLogical && location.IsPhysicalLocation != 1) || (selectPhysical && location.IsPhysicalLocation == 1))
                });
            }

            return results;
        }

        /// <summary>
        /// Finds accessible locations near the given latitude and longitude. Radius and limit are
        /// passed to the store unchanged. The filters come from the delegates called with null, as
        /// in search.
        /// </summary>
        public List<HierarchicalObject> PopulateByGeoLocation(string objectTypeName, bool selectLogical, bool selectPhysical, decimal latitude, decimal longitude, int radius, int limit)
        {
            if (AppSession.User == null)
                return new List<HierarchicalObject>();
            List<string> excludingLocationTypes = ExcludingLocationTypes(null) ?? new List<string>();
            List<string> includingLocationTypes = IncludingLocationTypes(null) ?? new List<string>();
            List<string> nonSelectableLocationTypes = NonSelectableLocationTypes(null) ?? new List<string>();
            var locations = OfflineService.Instance.GetAccessibleLocations(AppSession.User, objectTypeName, excludingLocationTypes, includingLocationTypes, latitude, longitude, radius, limit);
            List<HierarchicalObject> results = new List<HierarchicalObject>();
            foreach (OMLocation location in locations)
            {
                // The mapping repeats the other two paths, so a change to the selectability rule
                // has to be made in all three.
                results.Add(new HierarchicalObject
                {
                    DisplayName = location.ObjectName,
                    Path = location.FullPath,
                    ObjectID = location.ObjectID,
                    ParentID = location.ParentID,
                    IsPhysical = location.IsPhysicalLocation,
                    HasChild = location.HasChild == 1,
                    IsSelectable = !(nonSelectableLocationTypes.Count > 0
                        && nonSelectableLocationTypes.Exists(x => x == location.LocationType?.InternalCode))
                    && ((selectLogical && location.IsPhysicalLocation != 1) || (selectPhysical && location.IsPhysicalLocation == 1))
                });
            }

            return results;
        }
    }
}
