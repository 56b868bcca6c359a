/*
 * Declares asynchronous data calls. They cover update checks and download URLs, the master data
 * sync time for a set of offline classes, and logon. They also cover attachments and their file
 * bytes, plus case and work lists along with the IDs of outdated ones.
 */
using DralaTec.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace DralaTec.Interfaces
{
    interface IDataService
    {
        Task<bool> GetIsUpdateRequired(string platform, string versionName, string versionNumber);

        Task<string> GetDownloadUrlAsync(string platform);

        Task<string> GetMasterDataSyncDateTime(string[] offlineClasses);

        Task<UserData> LogonAsync(string username, string password);

        Task<ObservableCollection<OMAttachment>> GetAttachementsByAttachedObjectIDAsync(Guid objectID);

        Task<OMAttachment> GetAttachmentAsync(Guid objectID);

        Task<byte[]> GetFilebytesAsync(Guid objectID);

        Task<List<OMCase>> GetCases();

        Task<List<Guid?>> GetOutdatedCaseIDs();

        Task<List<OMWork>> GetWorks();

        Task<List<Guid?>> GetOutdatedWorkIDs();
    }
}
