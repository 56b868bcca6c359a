/*
 * Keeps the in-memory work inbox through one shared instance. It holds an observable Works list
 * for the UI, the last downloaded batch, and a table of work counts. A download either appends
 * older works at the end, or drops already listed copies and puts newer works at the front. Single
 * works can be removed or refreshed in place by ObjectID. The getters create empty collections on
 * demand, so clearing sets the fields to null and the next read starts fresh.
 */
using DralaTec.Models;
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DralaTec.Common
{
    public class WorkManager
    {
        private static WorkManager instance = new WorkManager();
        public static WorkManager Instance
        {
            get { return instance; }
        }
        private WorkManager() { }

        private ObservableCollection<OMWork> works;
        public ObservableCollection<OMWork> Works
        {
            // After ClearWorks the next read makes a new, empty collection. Anything still bound
            // to the previous instance keeps the old items.
            get { return works??(works = new ObservableCollection<OMWork>()); }
            set { works = value; }
        }

        private List<OMWork> downloadedWorks;
        public List<OMWork> DownloadedWorks
        {
            get { return downloadedWorks??(downloadedWorks = new List<OMWork>()); }
            set { downloadedWorks = value; }
        }
        public void ClearWorks()
        {
            Works = null;
            DownloadedWorks = null;
        }

        public bool? IsAuthorized
        {
            get { return OnlineService.Instance.IsAuthorized; }
        }

        /// <summary>
        /// The downloaded batch replaces DownloadedWorks outright. With loadToOlder true each work
        /// is appended in received order; with false each is inserted at index 0. For example,
        /// Works [C] and batch [A, B] give [A, C] and then [B, A, C]. The callback runs only after
        /// Works is updated, and an exception from GetWorks skips it.
        /// </summary>
        public async Task DownloadWorkInbox(Action successfulCallback, string currentState = null, DateTime? dateTimeSince = null, int? limit = null, bool loadToOlder = true, string keyword = null)
        {
            DownloadedWorks = await OnlineService.Instance.GetWorks(currentState, dateTimeSince, limit, loadToOlder, keyword);
            // Newer works already listed are removed first so they are not duplicated, as the
            // case inbox does.
            if (!loadToOlder && downloadedWorks != null)
            {
                // ToList takes a snapshot of the matches first, because RemoveWorkByID changes
                // Works while the query would still be reading it.
                foreach (var item in downloadedWorks.Where(d => Works.Any(w => w.ObjectID == d.ObjectID)).ToList())
                    RemoveWorkByID(item.ObjectID);
            }
            if (downloadedWorks != null && downloadedWorks.Count() > 0)
            {
                foreach (var item in downloadedWorks)
                {
                    Add(Works, item, loadToOlder);
                }
            }
            if (successfulCallback != null) 
                successfulCallback.Invoke();
        }

        private void Add(ObservableCollection<OMWork> list, OMWork _work, bool addToTail = true)
        {
            if (addToTail)
            {
                list.Add(_work);
            }
            else
            {
                list.Insert(0, _work);
            }
        }

        public void RemoveWorkByID(Guid? id)
        {
            if (!id.HasValue)
                return;
            try
            {
                // First throws InvalidOperationException when no work has this ID. The catch logs
                // it and leaves Works unchanged.
                var Work = Works.First(w => w.ObjectID == id);
                if (Work != null)
                {
                    Works.Remove(Work);
                }
            }
            catch(Exception ex)
            {
                LocalErrorLogManager.Instance.LogException(ex);
            }
        }

        private DataTable workCounts;
        public DataTable WorkCounts
        {
            get { return workCounts?? (workCounts = new DataTable()); }
            set { workCounts = value; }
        }
        public void ClearWorkCounts()
        {
            WorkCounts = null;
        }

        /// <summary>
        /// This is async void, so the callback is the caller's only signal that WorkCounts has been
        /// replaced.
        /// </summary>
        public async void DownloadWorkCountInbox(Action successfulCallback)
        {
            WorkCounts = await OnlineService.Instance.GetWorkCounts();
            if (successfulCallback != null)
                successfulCallback.Invoke();
        }
        public async Task UpdateObject(Guid objectID)
        {
            // When the server returns nothing, the listed work stays as it was. Assigning by index
            // keeps the work's position, and the ObservableCollection raises a replace change.
            var freshData = await OnlineService.Instance.GetWorkByObjectID(objectID);
            if (freshData != null)
            {
                var oldWork = Works.FirstOrDefault(w => w.ObjectID == objectID);
                // A work that is not listed has nothing to replace, as in CaseManager.
                int index = Works.IndexOf(oldWork);
                if (index >= 0)
                    Works[index] = freshData;
            }
        }
    }
}
