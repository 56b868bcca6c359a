/*
 * Fetches HierarchicalObject lists by parent ID or by keyword search, narrowed by object type
 * name, an extra ID, and logical and physical flags.
 */
using DralaTec.Models;
using System;
using System.Collections.Generic;

namespace DralaTec.Interfaces
{
    public interface IHierarchyPopulator
    {
        List<HierarchicalObject> PopulateByParentID(Guid? currentID, Guid? additionalParameterID, bool selectLogical, bool selectPhysical, string objectTypeName);

        List<HierarchicalObject> PopulateBySearch(string keyword, Guid? parentID, Guid? additionalParameterID, string objectTypeName, bool selectLogical, bool selectPhysical);
    }
}
