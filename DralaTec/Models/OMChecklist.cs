/*
 * Defines a checklist and its items. A checklist loads its items on demand through LoadOneToMany,
 * keyed by the items' ChecklistID column. Each item resolves its parent checklist and its response
 * set through LoadOneToOne. The loaded objects are kept out of the SQLite table by Ignore.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using DralaTec.Common;

namespace DralaTec.Models
{
    public class OMChecklist : OMPersistentObject
    {
        public string ObjectTypeName { get; set; }

        public decimal? Benchmark { get; set; }
        public int? IsCollapsible { get; set; }

        LazyList<OMChecklistItem> checklistItems;
        [JsonIgnore, Ignore]
        public LazyList<OMChecklistItem> ChecklistItems => LoadOneToMany("ChecklistID", ref checklistItems);
    }

    public class OMChecklistItem : OMPersistentObject
    {
        public Guid? ChecklistID { get; set; }
        OMChecklist checklist;
        [Ignore]
        public OMChecklist Checklist => LoadOneToOne<OMChecklist>(ChecklistID, ref checklist);

        public Guid? ChecklistResponseSetID { get; set; }
        OMChecklistResponseSet checklistResponseSet;
        [Ignore]
        public OMChecklistResponseSet ChecklistResponseSet => LoadOneToOne(ChecklistResponseSetID, ref checklistResponseSet);

        public int? StepNumber { get; set; }
        public string Description { get; set; }

        public int? ChecklistType { get; set; }
        public int? IsMandatoryField { get; set; }
        public int? IsOverall { get; set; }
        public int? MaxCharacterLength { get; set; }
        public int? HasSingleTextboxField { get; set; }
    }
}
