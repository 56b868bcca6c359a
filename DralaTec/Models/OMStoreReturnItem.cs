/*
 * A return line that adds nothing to the shared persistent fields.
 */
namespace DralaTec.Models
{
    public class OMStoreReturnItem : OMPersistentObject
    {
    }
}
