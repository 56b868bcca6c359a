/*
 * Links a delegating user, a receiving user and a position, with nullable start and end dates.
 */
using System;
namespace DralaTec.Models
{
    public class OMUserDelegatedPosition : OMPersistentObject
    {
        #region Properties
        public Nullable<Guid> DelegatedByUserID { get; set; }
        public Nullable<Guid> UserID { get; set; }
        public Nullable<Guid> PositionID { get; set; }
        public Nullable<DateTime> StartDate { get; set; }
        public Nullable<DateTime> EndDate { get; set; }
        #endregion
    }
}
