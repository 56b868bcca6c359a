
/*
 * Persistent function record whose ObjectTypeName OMUser matches during access checks.
 */
namespace DralaTec.Models
{
    public class OMFunction : OMPersistentObject
    {
        #region Properties
        public string ObjectTypeName { get; set; }
        #endregion
    }
}
