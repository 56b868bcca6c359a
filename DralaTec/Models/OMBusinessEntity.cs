/*
 * A persistent business entity that adds only a hierarchy path.
 */
namespace DralaTec.Models
{
    public class OMBusinessEntity : OMPersistentObject
    {
        public string HierarchyPath { get; set; }
    }
}
