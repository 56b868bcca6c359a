/*
 * Holds the vendor's work list in a single shared instance, refilled from
 * OnlineService.GetVendorWorks and pruned by object ID. Works never returns null: after ClearWorks
 * or a null assignment, the next read creates a new empty list.
 */
using DralaTec.Models;
using System;
using System.Collections.Generic;

namespace DralaTec.Common
{
    public class VendorWorkManager
    {
        List<OMWork> works;

        private static readonly VendorWorkManager instance = new VendorWorkManager();

        public static VendorWorkManager Instance { get { return instance; } }
        private VendorWorkManager()
        {
        }

        public List<OMWork> Works
        {
            get
            {
                return works ?? (works = new List<OMWork>());
            }
            set
            {
                works = value;
            }
        }

        public void ClearWorks()
        {
            this.Works = null;
        }

        /// <summary>
        /// Because this method is async void, callers cannot await it, so the callback is their
        /// only signal that the list was replaced. The callback is skipped if the download throws.
        /// </summary>
        public async void DownloadWorkInbox(Action successfulCallback)
        {
            this.Works = await OnlineService.Instance.GetVendorWorks();
            if (successfulCallback != null)
            {
                successfulCallback();
            }
        }

        public void RemoveWorkByID(Guid? id)
        {
            if (id == null)
            {
                return;
            }
            try
            {
                // Removes only the first work whose ObjectID matches; any error is logged rather
                // than rethrown.
                var availableObject = this.Works.Find(w => w.ObjectID == id);
                if (availableObject != null)
                {
                    this.Works.Remove(availableObject);
                }
            }
            catch (Exception error)
            {
                LocalErrorLogManager.Instance.LogException(error);
            }
        }
    }
}
