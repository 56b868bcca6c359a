/*
 * Keeps one in-memory, observable list of cases for views to bind to, filled from OnlineService.
 * DownloadCaseInbox fetches a page into DownloadedCases. For older pages it appends the page to
 * Cases. For newer pages it first removes listed cases whose ObjectID comes back again, then
 * inserts each downloaded case at the front. RemoveCaseByID and UpdateObject edit that same list
 * by ObjectID. ClearCases resets both lists, so the getters create them empty again on next
 * access.
 */
using System;
using DralaTec.Models;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;

namespace DralaTec.Common
{
    public class CaseManager
    {
        /// <summary>
        /// The private constructor and the static field below make Instance the only CaseManager.
        /// </summary>
        private CaseManager()
        {
        }

        private static CaseManager instance = new CaseManager();

        public static CaseManager Instance
        {
            get
            {
                return instance;
            }
        }
        private ObservableCollection<OMCase> cases;

        public ObservableCollection<OMCase> Cases
        {
            get { return cases ?? (cases = new ObservableCollection<OMCase>()); }
            set { cases = value; }
        }

        private List<OMCase> downloadedCases;
        public List<OMCase> DownloadedCases
        {
            get { return downloadedCases ?? (downloadedCases = new List<OMCase>()); }
            set { downloadedCases = value; }
        }
        public void ClearCases()
        {
            Cases = null;
            DownloadedCases = null;
        }

        public bool? IsAuthorized
        {
            get
            {
                return OnlineService.Instance.IsAuthorized;
            }
        }

        /// <summary>
        /// With loadToOlder true the page goes to the end of Cases; with false it is treated as
        /// newer cases for the top. successfulCallback runs only after Cases is updated, so it is
        /// not reached if GetCases throws.
        /// </summary>
        public async Task DownloadCaseInbox(Action successfulCallback, string currentState = null, DateTime? dateTimeSince = null, int? limit = null, bool loadToOlder = true, string keyword = null)
        {
            DownloadedCases = await OnlineService.Instance.GetCases(currentState, dateTimeSince, limit, loadToOlder, keyword);
            if (!loadToOlder)
            {
                // A refreshed case already in the list is removed first, so its new copy takes its
                // place instead of showing twice.
                var newCasestoRemove = new List<Guid?>();
                List<Guid?> existingCasesIds = Cases?.Select(x => x.ObjectID)?.ToList();
                List<Guid?> downloadedCasesIds = DownloadedCases?.Select(x => x.ObjectID)?.ToList();
                // Nothing is removed when either list is empty.
                if (existingCasesIds != null && existingCasesIds.Count() > 0 && downloadedCasesIds != null && downloadedCasesIds.Count() > 0)
                {
                    foreach (var item in downloadedCasesIds)
                    {
                        Guid casesId = item.Value;
                        if (existingCasesIds.Contains(casesId))
                        {
                            newCasestoRemove.Add(casesId);
                        }
                    }
                }
                if (newCasestoRemove != null && newCasestoRemove.Count() > 0)
                {
                    foreach (var item in newCasestoRemove)
                    {
                        Guid caseid = item.Value;
                        RemoveCaseByID(caseid);
                    }
                }
            }
            if (downloadedCases != null && downloadedCases.Count() > 0)
            {
                foreach (var item in downloadedCases)
                {
                    // With loadToOlder false each case goes to index 0, which reverses the page:
                    // Cases [C] with page [A, B] becomes [B, A, C].
                    Add(Cases, item, loadToOlder);
                }
            }

            successfulCallback?.Invoke();
        }

        private void Add(ObservableCollection<OMCase> list, OMCase _case, bool addToTail = true)
        {
            if (addToTail)
            {
                list.Add(_case);
            }
            else
            {
                list.Insert(0, _case);
            }
        }

        public void RemoveCaseByID(Guid? id)
        {
            if (id == null) return;
            try
            {
                // First throws when no case has this ID; the exception is caught and logged, and
                // the list is left as it was.
                var caseToRemove = Cases.First(w => w.ObjectID == id);
                if (caseToRemove != null)
                    Cases.Remove(caseToRemove);
            }
            catch (Exception ex)
            {
                LocalErrorLogManager.Instance.LogException(ex);
            }
        }

        /// <summary>
        /// Refetches one case and, when it is listed, swaps it in at the same index; a null from
        /// the server or an unlisted ID changes nothing, since IndexOf gives -1.
        /// </summary>
        public async Task UpdateObject(Guid objectID)
        {
            var _object = await OnlineService.Instance.GetCaseByObjectID(objectID);
            if (_object != null)
            {
                var prevObject = Cases.FirstOrDefault(c => c.ObjectID == objectID);
                var objIndex = Cases.IndexOf(prevObject);
                // Assigning by index keeps the position and raises a Replace notification to bound
                // views.
                if (objIndex >= 0)
                    Cases[objIndex] = _object;
            }
        }
    }

    class EquipmentManager
    {
    }
}
