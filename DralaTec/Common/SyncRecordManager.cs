/*
 * Stores outgoing changes as SyncRecord rows, an outbox, and replays them to the Web API.
 * CreateSyncRecord saves a pending record whose Url is the API base plus the route, then calls
 * DataSyncService.Instance.DoWork. SyncOutboxRecords needs a network connection. It posts each
 * record not yet successful, oldest first, marks each one successful, and stops at the first
 * failure. The static _lock is held while a record is created and while records or their count are
 * read. The delete and save helpers do not take it.
 */
using DralaTec.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DralaTec.Configs;
using DralaTec.Enums;
using System.Net.Http;

namespace DralaTec.Common
{
    public class SyncRecordManager
    {
        /// <summary>
        /// Reading SyncRecords inside SyncOutboxRecords takes this lock a second time on the same
        /// thread, which works because C# locks are reentrant.
        /// </summary>
        public static object _lock = new object();
        public static void CreateSyncRecord(Guid? _objectID, string _objectNumber, string _objectTypeName, string _methodName, string route, string jsonContent)
        {
            lock (_lock)
            {
                var syncRecord = new SyncRecord()
                {
                    ObjectID = _objectID ?? Guid.NewGuid(),
                    ObjectNumber = _objectNumber,
                    ObjectTypeName = _objectTypeName,
                    MethodName = _methodName,
                    Url = $"{AppConfig.WebAPIUrl}{route}",
                    CreatedDateTime = DateTime.Now,
                    Status = SyncRecordStatus.Pending,
                    JsonContent = jsonContent
                };
                OfflineService.Instance.SaveSyncRecord(syncRecord);
            }
            // DoWork is called outside the lock.
            DataSyncService.Instance.DoWork();
        }

        /// <summary>
        /// Counts every record not marked successful, including failed ones waiting for a retry.
        /// </summary>
        public static int OutboxCount
        {
            get
            {
                lock (_lock)
                {
                    return OfflineService.Instance.GetNonSuccessfulSyncRecordsCount();
                }
            }
        }

        public static List<SyncRecord> SyncRecords
        {
            get
            {
                lock (_lock)
                {
                    return OfflineService.Instance.GetSyncRecords();
                }
            }
        }

        public static void DeleteRecordByID(Guid? objectID)
        {
            OfflineService.Instance.DeleteSyncRecordByID(objectID);
        }

        public static void DeleteRecords()
        {
            OfflineService.Instance.DeleteSyncRecords();
        }

        public static void SaveRecord(SyncRecord syncRecord)
        {
            OfflineService.Instance.SaveSyncRecord(syncRecord);
        }

        public static void SyncOutboxRecords()
        {
            try
            {
                if (NetworkManager.Instance.HasNetworkConnection())
                {
                    var incomingRecords = new List<SyncRecord>();
                    lock (_lock)
                    {
                        // Oldest first, so changes reach the server in the order they were made.
                        incomingRecords = SyncRecords.OrderBy(i => i.CreatedDateTime).ToList();
                    }

                    if (incomingRecords != null && incomingRecords.Count > 0)
                    {
                        if (incomingRecords.Find(i => i.Status != SyncRecordStatus.Successful) != null)
                        {
                            foreach (var incomingRecord in incomingRecords)
                            {
                                if (incomingRecord.Status != SyncRecordStatus.Successful)
                                {
                                    // Each record is posted as JSON to its stored URL, and .Result
                                    // blocks this thread until the server answers.
                                    var uri = new Uri(incomingRecord.Url);
                                    var postContent = new StringContent(incomingRecord.JsonContent, Encoding.UTF8, "application/json");
                                    var syncRecordResult = OnlineService.BackgroundServiceClient.PostAsync(uri, postContent).Result;
                                    var responseContent = syncRecordResult.Content.ReadAsStringAsync().Result;
                                    if (syncRecordResult.IsSuccessStatusCode)
                                    {
                                        // Only case records read the response, to take the object
                                        // number it returns for the alert.
                                        if (incomingRecord.ObjectTypeName == typeof(OMCase).Name)
                                        {
                                            var _case = JsonConvert.DeserializeObject<OMCase>(responseContent);
                                            incomingRecord.ObjectNumber = _case.ObjectNumber;
                                            PageManager.DisplayGlobalAlert("Success", $"{incomingRecord.ObjectNumber}: {incomingRecord.MethodName}", "OK");
                                        }
                                        incomingRecord.Status = SyncRecordStatus.Successful;
                                        incomingRecord.LastSyncDateTime = DateTime.Now;
                                        // Saving the Successful status removes the record from
                                        // OutboxCount; the row stays until it is deleted.
                                        SaveRecord(incomingRecord);
                                    }
                                    else
                                    {
                                        // On failure the response body is kept as the status, so
                                        // the record counts as not successful and is retried. The
                                        // change is held only in memory. The later records wait
                                        // for it, as they may depend on it.
                                        incomingRecord.Status = responseContent;
                                        incomingRecord.LastSyncDateTime = DateTime.Now;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception, such as a failed connection, ends this pass at that record; it and
                // the ones after it stay pending for the next call.
                LocalErrorLogManager.Instance.LogException(ex);
            }
        }
    }
}
