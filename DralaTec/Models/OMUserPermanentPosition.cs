/*
 * Assigns a position to a user between optional start and end dates and resolves that position
 * from PositionID through OfflineService.
 */
using System;
using DralaTec.Common;
using SQLite;

namespace DralaTec.Models
{
    public class OMUserPermanentPosition : OMPersistentObject
    {
        #region Fields
        private OMPosition position;
        #endregion
        #region Properties
        public Nullable<DateTime> StartDate { get; set; }
        public Nullable<DateTime> EndDate { get; set; }
        public Nullable<Guid> UserID { get; set; }
        public Nullable<Guid> PositionID { get; set; }

        /// <summary>
        /// Reloads when nothing is cached or the cached position's ObjectID differs from
        /// PositionID, so a changed PositionID takes effect on the next read. A null PositionID
        /// yields null even if a position is cached.
        /// </summary>
        [Ignore] public OMPosition Position
        {
            get
            {
                if (PositionID.HasValue && (position == null || position.ObjectID != PositionID)) return position = OfflineService.Instance.GetOneToOne(typeof(OMPosition), PositionID.Value) as OMPosition;
                else return PositionID.HasValue ? position : null;
            }
        }
        #endregion
    }
}
