/*
 * A code type that adds nothing beyond the shared persistent fields.
 */
namespace DralaTec.Models
{
    public class OMCodeType : OMPersistentObject
    {
    }
}
