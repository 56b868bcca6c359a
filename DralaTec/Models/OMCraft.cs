/*
 * Stores a craft's nullable normal and overtime hourly rates as plain persistent properties.
 */
using System;
namespace DralaTec.Models
{
    public class OMCraft : OMPersistentObject
    {
        #region Properties
        public Nullable<decimal> NormalHourlyRate { get; set; }
        public Nullable<decimal> OvertimeHourlyRate { get; set; }
        #endregion
    }
}
