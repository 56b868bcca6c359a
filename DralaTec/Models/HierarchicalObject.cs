/*
 * Plain data for one node of a tree: display name, path, its own and parent IDs, a child count and
 * nullable flags, with no behavior.
 */
using System;

namespace DralaTec.Models
{
    public class HierarchicalObject
    {
        public string DisplayName { get; set; }
        public string Path { get; set; }
        public Guid? ObjectID { get; set; }
        public Guid? ParentID { get; set; }

        public int? IsPhysical { get; set; }
        public int? Children { get; set; }
        public bool? HasChild { get; set; }
        public bool? IsSelectable { get; set; }
    }
}
