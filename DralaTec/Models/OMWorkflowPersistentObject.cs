
/*
 * Adds a current activity name whose setter goes through SetProperty.
 */
namespace DralaTec.Models
{
    public class OMWorkflowPersistentObject : OMPersistentObject
    {
        string currentActivityName;
        public string CurrentActivityName { get => currentActivityName; set => SetProperty(ref currentActivityName, value); }    
    }
}
