
/*
 * A user record that adds an account type string to OMUser.
 */
namespace DralaTec.Models
{
    public class OMVendorUser : OMUser
    {
        #region Properties
        public string VendorUserAccountType { get; set; }
        #endregion
    }
}
