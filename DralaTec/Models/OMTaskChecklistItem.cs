/*
 * Records a task's answer to one checklist item. The checklist and the item load lazily from their
 * IDs. The answer is held as a single selected response ID, a list of selected response IDs,
 * remarks and a checked flag.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace DralaTec.Models
{
    public class OMTaskChecklistItem : OMPersistentObject
    {
        public Guid? ChecklistID { get; set; }
        OMChecklist checklist;
        [Ignore]
        public OMChecklist Checklist => LoadOneToOne<OMChecklist>(ChecklistID, ref checklist);

        public Guid? ChecklistItemID { get; set; }
        OMChecklistItem checklistItem;
        [Ignore]
        public OMChecklistItem ChecklistItem => LoadOneToOne(ChecklistItemID, ref checklistItem);

        public Guid? SelectedResponseID { get; set; }
        public string Description { get; set; }
        public string Remarks { get; set; }
        public List<Guid> SelectedResponsesIDs { get; set; }
        public bool IsNew { get; set; }
        public int? Checked { get; set; }
    }
}
