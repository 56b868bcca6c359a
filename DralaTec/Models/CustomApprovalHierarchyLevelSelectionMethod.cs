
/*
 * Two modes with implicit values: SelectAll is 0 and LevelByLevel is 1.
 */
namespace DralaTec.Models
{
    public enum CustomApprovalHierarchyLevelSelectionMethod
    {
        SelectAll,
        LevelByLevel
    }
}
