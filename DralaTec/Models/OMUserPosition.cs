/*
 * Plain pairing of a position ID with a user ID.
 */
using System;
namespace DralaTec.Models
{
    public class OMUserPosition
    {
        #region Properties
        public Nullable<Guid> PositionID { get; set; }
        public Nullable<Guid> UserID { get; set; }
        #endregion
    }
}
