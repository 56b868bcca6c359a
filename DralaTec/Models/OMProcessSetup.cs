/*
 * Declares a persistent model type that adds nothing beyond an empty constructor.
 */
namespace DralaTec.Models
{
    public class OMProcessSetup : OMPersistentObject
    {
        public OMProcessSetup()
        {
        }
    }
}
