/*
 * Queues one object for synchronisation and is stored in SQLite with ObjectID as primary key. It
 * keeps the object's number and type, the method name and URL used, the JSON payload, a status,
 * and creation and last-sync times.
 */
using System;
using DralaTec.DataFramework;
using SQLite;

namespace DralaTec.Models
{
    public class SyncRecord : NotifyPropertyChangedExtension
    {
        #region Fields
        private string objectNumber;
        private string status;
        private Nullable<DateTime> lastSyncDateTime;
        private string jsonContent;
        #endregion
        #region Properties
        /// <summary>
        /// As primary key, ObjectID must be unique, so the table holds at most one record per
        /// object.
        /// </summary>
        [PrimaryKey] public Nullable<Guid> ObjectID { get; set; }
        /// <summary>
        /// Only ObjectNumber, Status, LastSyncDateTime and JsonContent go through SetProperty; the
        /// other properties are plain auto-properties.
        /// </summary>
        public string ObjectNumber { get { return objectNumber; } set { SetProperty(ref objectNumber, value); } }
        public string ObjectTypeName { get; set; }
        public string MethodName { get; set; }
        public string Url { get; set; }
        public string Status { get { return status; } set { SetProperty(ref status, value); } }
        public DateTime CreatedDateTime { get; set; }
        public Nullable<DateTime> LastSyncDateTime { get { return lastSyncDateTime; } set { SetProperty(ref lastSyncDateTime, value); } }
        public string JsonContent { get { return jsonContent; } set { SetProperty(ref jsonContent, value); } }
        #endregion
    }
}
