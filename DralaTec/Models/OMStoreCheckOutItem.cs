/*
 * A checkout line with no fields beyond the shared persistent ones.
 */
namespace DralaTec.Models
{
    public class OMStoreCheckOutItem : OMPersistentObject
    {
    }
}
