/*
 * Holds the signed-in session as static state shared across the app. Userdata is cached in a field
 * and mirrored into Xamarin.Forms Application.Current.Properties, so it can be rebuilt from there
 * when the field is empty. User is fetched from OnlineService on first access, using Userdata's
 * ObjectID and UserType. UpdateSessionData turns the stored login name and session key into the
 * service's authentication header. ResetData wipes local data and both session values.
 */
using DralaTec.Common;
using DralaTec.Enums;
using System;
using System.Threading.Tasks;

namespace DralaTec.Models
{
    public class AppSession
    {
        private static UserData userdata;
        private static OMUser user;

        public static UserData Userdata
        {
            get
            {
                // Retrieve User Data
                if (userdata == null)
                {
                    // Restores only when the ObjectID key exists and holds a value. After Userdata
                    // is set to null the keys remain but hold null, so this branch is skipped and
                    // null is returned.
                    if (Xamarin.Forms.Application.Current.Properties.ContainsKey("AppSession.Userdata.ObjectID") &&
                        Xamarin.Forms.Application.Current.Properties["AppSession.Userdata.ObjectID"] != null)
                    {
                        userdata = new UserData();
                        userdata.ObjectID = (Guid?)Xamarin.Forms.Application.Current.Properties["AppSession.Userdata.ObjectID"];
                        userdata.LoginName = (string)Xamarin.Forms.Application.Current.Properties["AppSession.Userdata.LoginName"];
                        // The setter writes all four keys together, so a stored ObjectID comes
                        // with the other three entries.
                        userdata.SessionKey = (Guid)Xamarin.Forms.Application.Current.Properties["AppSession.Userdata.SessionKey"];
                        userdata.UserType = (int)Xamarin.Forms.Application.Current.Properties["AppSession.Userdata.UserType"];
                    }
                }
                return userdata;
            }
            set
            {
                // Store User Data
                userdata = value;
                // Setting null stores null under each key rather than removing it, which the
                // getter reads as no session.
                Xamarin.Forms.Application.Current.Properties["AppSession.Userdata.ObjectID"] = value?.ObjectID;
                Xamarin.Forms.Application.Current.Properties["AppSession.Userdata.LoginName"] = value?.LoginName;
                Xamarin.Forms.Application.Current.Properties["AppSession.Userdata.SessionKey"] = value?.SessionKey;
                Xamarin.Forms.Application.Current.Properties["AppSession.Userdata.UserType"] = value?.UserType;
            }
        }

        public static string DBTablesSyncTimings { get; set; }

        public static OMUser User
        {
            get 
            {
                // Retrieve user information
                if(user == null && Userdata?.ObjectID != null)
                {
                    // Vendor users come from a separate lookup; every other UserType uses
                    // GetUserByID.
                    if(Userdata.UserType == (int)AdminSystem.UserType.Vendor)
                    {
                        // Task.Run with .Result blocks the caller until the lookup finishes. A
                        // null result is not cached, so the next access tries again.
                        user = Task.Run(async () => await OnlineService.Instance.GetVendorUserByID(Userdata.ObjectID.Value)).Result;
                    }
                    else
                    {
                        user = Task.Run(async () => await OnlineService.Instance.GetUserByID(Userdata.ObjectID.Value)).Result;
                    }
                }

                return user;
            }
            set
            {
                user = value;
            }
        }

        public static void ResetData()
        {
            FileManager.Instance.ClearSpecialFolderPersonal();
            WorkManager.Instance.ClearWorks();
            CaseManager.Instance.ClearCases();
            SyncRecordManager.DeleteRecords();
            // Clearing Userdata before User means the User getter cannot refetch, because ObjectID
            // is now null.
            Userdata = null;
            User = null;
        }

        public static void UpdateSessionData()
        {
            // Authorization
            if (!string.IsNullOrEmpty(Userdata?.LoginName) && Userdata?.SessionKey != null)
            {
                // The header is set only when both login name and session key are present.
                OnlineService.Instance.UpdateAuthenticationHeader(Userdata.LoginName, Userdata.SessionKey);
            }
            else
            {
                // Any missing login name or session key leaves the service with no authentication
                // header.
                OnlineService.Instance.ClearAuthenticationHeader();
            }
        }
    }
}
