/*
 * Serves equipment hierarchy lists from the offline store through one shared instance behind
 * IHierarchyPopulator. Browsing by parent hands the selection flags straight to OfflineService.
 * Search results get their selectability narrowed here instead.
 */
using DralaTec.Models;
using System;
using System.Collections.Generic;

namespace DralaTec.Common
{
    public class EquipmentHierarchyPopulator : Interfaces.IHierarchyPopulator
    {
        private static EquipmentHierarchyPopulator instance = new EquipmentHierarchyPopulator();
        public static EquipmentHierarchyPopulator Instance
        {
            get
            {
                return instance;
            }
        }
        private EquipmentHierarchyPopulator()
        {
        }

        /// <summary>
        /// Returns the equipment under currentID. The logical and physical flags, type name and
        /// extra parameter all go to OfflineService, which sets IsSelectable.
        /// </summary>
        public List<HierarchicalObject> PopulateByParentID(Guid? currentID, Guid? additionalParameterID, bool selectLogical, bool selectPhysical, string objectTypeName)
        {
            return OfflineService.Instance.GetEquipmentByLevel(currentID, selectLogical, selectPhysical, objectTypeName, additionalParameterID);
        }

        public List<HierarchicalObject> PopulateBySearch(string keyword, Guid? parentID, Guid ? additionalParameterID, string objectTypeName, bool selectLogical, bool selectPhysical)
        {
            // The search lists physical equipment only, so it is selectable only when physical
            // items are.
            var equipment = OfflineService.Instance.GetEquipmentByKeywordFromCurrentLevel(keyword, parentID, objectTypeName, additionalParameterID);
            // A null IsSelectable counts as false, so an item without the flag stays unselectable
            // even when selectPhysical is true.
            equipment.ForEach(e => e.IsSelectable = e.IsSelectable.GetValueOrDefault() && selectPhysical);
            return equipment;
        }
    }
}
