/*
 * Wraps the app's web API behind one shared instance: each call builds a URL from
 * AppConfig.WebAPIUrl, sends it on a static HttpClient, and turns the JSON reply into model
 * objects. Most calls record the reply's 200 or 401 status in IsAuthorized, which other code can
 * read to detect an expired login. UpdateAuthenticationHeader must run after a successful
 * LogonAsync so later requests carry the Basic credentials, and ClearAuthenticationHeader removes
 * them again. Failures are mostly caught and sent to LocalErrorLogManager, so callers get an empty
 * or null default instead of an exception.
 */
using DralaTec.Interfaces;
using DralaTec.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DralaTec.Configs;

namespace DralaTec.Common
{
    public class OnlineService : IDataService
    {
        //Singleton pattern reference from https://msdn.microsoft.com/en-us/library/ff650316(v=vs.100).aspx

        private static OnlineService instance = new OnlineService();

        public static OnlineService Instance
        {
            get
            {
                return instance;
            }
        }

        private OnlineService()
        {
        }

        private static HttpClient client;
        /// <summary>
        /// Built on first access and reused, so default headers set here, such as Authorization,
        /// apply to every later request on this client.
        /// </summary>
        public static HttpClient Client
        {
            get
            {
                if(client == null){
                    client = new HttpClient();
                    // Ten minutes, well above HttpClient's default of 100 seconds, so long calls
                    // like attachment downloads are not cut off early.
                    client.Timeout = new TimeSpan(0, 10, 0);
                }
                return client;
            }
        }
        private static HttpClient clientWithCompression;
        /// <summary>
        /// Same lazy reuse as Client, but the handler unpacks gzip or deflate replies, and no
        /// timeout is set, so the default 100 seconds applies.
        /// </summary>
        public static HttpClient ClientWithCompression
        {
            get
            {
                if (clientWithCompression == null)
                {
                    var handler = new HttpClientHandler() { AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip };
                    clientWithCompression = new HttpClient(handler);
                }
                return clientWithCompression;
            }
        }

        private static HttpClient backgroundServiceClient;
        public static HttpClient BackgroundServiceClient
        {
            get
            {
                // The ?? assignment creates the client only when the field is still null, then
                // returns it on each later call.
                return backgroundServiceClient ?? (backgroundServiceClient = new HttpClient());
            }
        }

        /// <summary>
        /// Sends the session key, not the password, as the Basic credential, so this must be called
        /// again whenever a new session key is issued.
        /// </summary>
        public void UpdateAuthenticationHeader(string username, Guid sessionKey)
        {
            string authenticationString = $"{username}:{sessionKey}";
            // For example, "ann" with a session key gives "ann:" followed by the key in its
            // hyphenated form, and the ASCII bytes of that text are base64-encoded; characters
            // outside ASCII become '?'.
            string base64EncodedAuthenticationString = Convert.ToBase64String(ASCIIEncoding.ASCII.GetBytes(authenticationString));
            // All three clients get the same header; a request on a client left out here would
            // reach the server unauthenticated.
            Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", base64EncodedAuthenticationString);
            BackgroundServiceClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", base64EncodedAuthenticationString);
            ClientWithCompression.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", base64EncodedAuthenticationString);
        }
        public void ClearAuthenticationHeader()
        {
            // Reading the properties creates any client that does not exist yet, so all three end
            // up with no Authorization header.
            Client.DefaultRequestHeaders.Authorization = null;
            BackgroundServiceClient.DefaultRequestHeaders.Authorization = null;
            ClientWithCompression.DefaultRequestHeaders.Authorization = null;
        }


        /// <summary>
        /// Null until the first request, then true after a 200 reply and false after a 401; any
        /// other status leaves the last value in place.
        /// </summary>
        private bool? isAuthorized;
        public bool? IsAuthorized
        {
            get
            {
                return isAuthorized;
            }
            set
            {
                isAuthorized = value;
            }
        }

        #region
        /// <summary>
        /// Returns false if the reply body cannot be read as a JSON true or false, because the
        /// parse error is caught and logged.
        /// </summary>
        public async Task<bool> GetIsUpdateRequired(String platform, String versionName, string versionNumber)
        {
            bool isUpdateRequired = false;
            try
            {
                // The three values are joined into the query string as given, without URL
                // encoding.
                Uri uri = new Uri(AppConfig.WebAPIUrl + "api/Session/IsUpdateRequired?platform=" + platform + "&versionName=" + versionName + "&versionNumber=" + versionNumber);
                HttpResponseMessage response = await OnlineService.Client.GetAsync(uri);
                if (response.StatusCode == HttpStatusCode.OK)
                    IsAuthorized = true;
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    IsAuthorized = false;
                // The body is read whatever the status, so an error page that is not JSON makes
                // the parse throw and lands in the catch.
                string content = await response.Content.ReadAsStringAsync();
                isUpdateRequired = JsonConvert.DeserializeObject<bool>(content);
            }
            catch (Exception exception)
            {
                // An exception wrapping a WebException, as a failed connection can, goes to the
                // caller instead of being logged, so the caller sees it rather than a false
                // result.
                if (exception.InnerException is System.Net.WebException)
                    throw exception;
                LocalErrorLogManager.Instance.LogException(exception);
            }
            return isUpdateRequired;
        }
        /// <summary>
        /// Gives string.Empty when the request or parse fails, and null when the server replies
        /// with JSON null.
        /// </summary>
        public async Task<string> GetDownloadUrlAsync(string platform)
        {
            string url = string.Empty;
            try
            {
                Uri uri = new Uri(AppConfig.WebAPIUrl + "api/Session/DownloadUrl?platform=" + platform);
                HttpResponseMessage response = await OnlineService.Client.GetAsync(uri);
                if (response.StatusCode == HttpStatusCode.OK)
                    IsAuthorized = true;
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    IsAuthorized = false;
                string content = await response.Content.ReadAsStringAsync();
                url = JsonConvert.DeserializeObject<string>(content);
            }
            catch (Exception exception)
            {
                LocalErrorLogManager.Instance.LogException(exception);
            }
            return url;
        }
        /// <summary>
        /// Posts the class names as a JSON array and expects a JSON string back; on a non-2xx reply
        /// or an exception the result stays string.Empty.
        /// </summary>
        public async Task<String> GetMasterDataSyncDateTime(string[] offlineClasses)
        {
            string syncdatetime = string.Empty;
            try
            {
                Uri uri = new Uri(AppConfig.WebAPIUrl + "api/MasterData/SyncDateTime");
                var jsonObject = JsonConvert.SerializeObject(offlineClasses);
                var httpContent = new StringContent(jsonObject, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await OnlineService.Client.PostAsync(uri, httpContent);
                if (response.StatusCode == HttpStatusCode.OK)
                    IsAuthorized = true;
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    IsAuthorized = false;
                // Unlike the plain GET helpers, the body is only parsed on a 2xx reply, so an
                // error body cannot turn into a value.
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    syncdatetime = JsonConvert.DeserializeObject<string>(content);
                }
            }
            catch (Exception exception)
            {
                LocalErrorLogManager.Instance.LogException(exception);
            }
            return syncdatetime;
        }
        /// <summary>
        /// Returns null on a failed login or on any exception, so null is how the caller knows the
        /// logon did not succeed.
        /// </summary>
        public async Task<UserData> LogonAsync(string username, string password)
        {
            UserData userdata = null;
            try
            {
                Uri uri = new Uri(AppConfig.WebAPIUrl + "api/Session/LogOn");
                var Requestparameters = new Dictionary<string, object>();
                Requestparameters.Add("Username", username);
                Requestparameters.Add("Password", password);
                // Sent as a JSON object with Username and Password fields, for example
                // {"Username":"ann","Password":"..."}.
                var jsonObject = JsonConvert.SerializeObject(Requestparameters);
                var content = new StringContent(jsonObject, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await OnlineService.Client.PostAsync(uri, content);
                if (response.StatusCode == HttpStatusCode.OK)
                    IsAuthorized = true;
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    IsAuthorized = false;
                if (response.IsSuccessStatusCode){
                    var responsecontent = await response.Content.ReadAsStringAsync();
                    userdata = JsonConvert.DeserializeObject<UserData>(responsecontent);
                }
            }
            catch (Exception exception)
            {
                LocalErrorLogManager.Instance.LogException(exception);
            }
            return userdata;
        }
        /// <summary>
        /// Runs synchronously by blocking on .Result, and returns true only for a 2xx reply; unlike
        /// the other calls it does not touch IsAuthorized.
        /// </summary>
        public bool ExtendSession(Guid sessionKey)
        {
            try
            {
                Uri uri = new Uri(AppConfig.WebAPIUrl + string.Format("api/Session/Extend?sessionKey={0}", sessionKey));
                var httpResponse = OnlineService.Client.GetAsync(uri).Result;
                if(httpResponse.IsSuccessStatusCode){
                    return true;
                }
            }
            catch (Exception exception)
            {
                LocalErrorLogManager.Instance.LogException(exception);
            }
            return false;
        }
        /// <summary>
        /// The empty collection set first is returned only when an exception comes before the
        /// assignment; a JSON null body gives null.
        /// </summary>
        public async Task<ObservableCollection<OMAttachment>> GetAttachementsByAttachedObjectIDAsync(Guid objectID)
        {
            ObservableCollection<OMAttachment> attachments = new ObservableCollection<OMAttachment>();
            try
            {
                Uri uri = new Uri(AppConfig.WebAPIUrl + string.Format("api/AttachmentsByAttachedObject/{0}", objectID.ToString()));
                HttpResponseMessage response = await OnlineService.Client.GetAsync(uri);
                if (response.StatusCode == HttpStatusCode.OK)
                    IsAuthorized = true;
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    IsAuthorized = false;
                string content = await response.Content.ReadAsStringAsync();
                attachments = JsonConvert.DeserializeObject<ObservableCollection<OMAttachment>>(content);
            }
            catch (Exception exception)
            {
                LocalErrorLogManager.Instance.LogException(exception);
            }
            return attachments;
        }
        /// <summary>
        /// Fetches one attachment's record; the file content is read separately through
        /// GetFilebytesAsync.
        /// </summary>
        public async Task<OMAttachment> GetAttachmentAsync(Guid objectID)
        {
            OMAttachment attachment = null;
            try
            {
                Uri uri = new Uri(AppConfig.WebAPIUrl + string.Format("api/Attachment/{0}", objectID.ToString()));
                HttpResponseMessage response = await OnlineService.Client.GetAsync(uri);
                if (response.StatusCode == HttpStatusCode.OK)
                    IsAuthorized = true;
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    IsAuthorized = false;
                string content = await response.Content.ReadAsStringAsync();
                attachment = JsonConvert.DeserializeObject<OMAttachment>(content);
            }
            catch (Exception exception)
            {
                LocalErrorLogManager.Instance.LogException(exception);
            }
            return attachment;
        }
        /// <summary>
        /// Newtonsoft.Json reads a JSON base64 string into a byte array, so the reply is expected
        /// to be one quoted base64 value.
        /// </summary>
        public async Task<byte[]> GetFilebytesAsync(Guid objectID)
        {
            byte[] filebytes = null;
            try
            {
                Uri uri = new Uri(AppConfig.WebAPIUrl + string.Format("api/Attachment/{0}/FileBytes", objectID.ToString()));
                HttpResponseMessage response = await OnlineService.Client.GetAsync(uri);
                if (response.StatusCode == HttpStatusCode.OK)
                    IsAuthorized = true;
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    IsAuthorized = false;
                string content = await response.Content.ReadAsStringAsync();
                if (content != null)
                {
                    filebytes = JsonConvert.DeserializeObject<byte[]>(content);
                }
            }
            catch (Exception exception)
            {
                LocalErrorLogManager.Instance.LogException(exception);
            }
            return filebytes;
        }
        #endregion

        #region Case
        /// <summary>
        /// Requests a page of cases for one activity: limit -1 stands for no limit, and
        /// dateTimeSince defaults to the current local time.
        /// </summary>
        public async Task<List<OMCase>> GetCases(String currentState, DateTime? dateTimeSince = null, Int32? limit = null, bool loadToOlder = true, string keyword = null)
        {
            List<OMCase> Cases = new List<OMCase>();
            try
            {
                // For example, GetCases("Open") gives currentActivityName=Open, the URL-encoded
                // round-trip form of the present time, limit=-1, loadToOlder=True and an empty
                // keyword, because a null keyword encodes to null and string.Format writes null as
                // nothing.
                var uri = new Uri(AppConfig.WebAPIUrl + string.Format("api/Case?currentActivityName={0}&dateTimeSince={1}&limit={2}&loadToOlder={3}&keyword={4}", currentState, System.Web.HttpUtility.UrlEncode((dateTimeSince ?? DateTime.Now).ToString("o")), limit ?? -1, loadToOlder, System.Web.HttpUtility.UrlEncode(keyword)));
                HttpResponseMessage response = await OnlineService.Client.GetAsync(uri);
                if (response.StatusCode == HttpStatusCode.OK)
                    IsAuthorized = true;
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    IsAuthorized = false;
                string content = await response.Content.ReadAsStringAsync();
                // The body is read whatever the status, so a 401 either throws in the parse and
                // returns the empty list, or returns whatever the error body deserializes to.
                Cases = JsonConvert.DeserializeObject<List<OMCase>>(content);
            }
            catch (Exception exception)
            {
                LocalErrorLogManager.Instance.LogException(exception);
            }
            return Cases;
        }
        /// <summary>
        /// Starts with an empty OMCase, which is returned only if an exception comes before the
        /// assignment; a JSON null body gives null.
        /// </summary>
        public async Task<OMCase> GetCaseByObjectID(Guid objectID)
        {
            OMCase Case = new OMCase();
            try
            {
                var uri = new Uri(AppConfig.WebAPIUrl + string.Format("api/Case/{0}", objectID));
                HttpResponseMessage response = await OnlineService.Client.GetAsync(uri);
                if (response.StatusCode == HttpStatusCode.OK)
                    IsAuthorized = true;
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    IsAuthorized = false;
                string content = await response.Content.ReadAsStringAsync();
                Case = JsonConvert.DeserializeObject<OMCase>(content);
            }
            catch (Exception exception)
            {
                LocalErrorLogManager.Instance.LogException(exception);
            }
            return Case;
        }
        /// <summary>
        /// Newtonsoft.Json turns a JSON array of row objects into a DataTable, one column per
        /// property name.
        /// </summary>
        public async Task<DataTable> GetCaseCounts()
        {
            DataTable CaseCounts = new DataTable();
            try
            {
                Uri uri = new Uri(AppConfig.WebAPIUrl + "api/CaseCount");
                HttpResponseMessage response = await OnlineService.Client.GetAsync(uri);
                if (response.StatusCode == HttpStatusCode.OK)
                    IsAuthorized = true;
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    IsAuthorized = false;
                string content = await response.Content.ReadAsStringAsync();
                CaseCounts = JsonConvert.DeserializeObject<DataTable>(content);
            }
            catch (Exception exception)
            {
                LocalErrorLogManager.Instance.LogException(exception);
            }
            return CaseCounts;
        }
        /// <summary>
        /// Returns the IDs of cases the server reports as outdated, as nullable Guids, so JSON null
        /// entries are kept.
        /// </summary>
        public async Task<List<Guid?>> GetOutdatedCaseIDs()
        {
            List<Guid?> outdatedCaseIDs = new List<Guid?>();
            try
            {
                var uri = new Uri(AppConfig.WebAPIUrl + string.Format("api/OutdatedCases"));
                HttpResponseMessage response = await OnlineService.Client.GetAsync(uri);
                if (response.StatusCode == HttpStatusCode.OK)
                    IsAuthorized = true;
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    IsAuthorized = false;
                string content = await response.Content.ReadAsStringAsync();
                outdatedCaseIDs = JsonConvert.DeserializeObject<List<Guid?>>(content);
            }
            catch (Exception exception)
            {
                LocalErrorLogManager.Instance.LogException(exception);
            }
            return outdatedCaseIDs;
        }
        #endregion

        #region Works
        /// <summary>
        /// Same query layout and defaults as GetCases, but against the Work endpoint.
        /// </summary>
        public async Task<List<OMWork>> GetWorks(String currentState, DateTime? dateTimeSince = null, Int32? limit = null, bool loadToOlder = true, string keyword = null)
        {
            List<OMWork> Works = new List<OMWork>();
            try
            {
                // currentState is inserted without encoding, while the date and keyword are
                // URL-encoded.
                var uri = new Uri(AppConfig.WebAPIUrl + string.Format("api/Work?currentActivityName={0}&dateTimeSince={1}&limit={2}&loadToOlder={3}&keyword={4}", currentState, System.Web.HttpUtility.UrlEncode((dateTimeSince ?? DateTime.Now).ToString("o")), limit ?? -1, loadToOlder, System.Web.HttpUtility.UrlEncode(keyword)));
                HttpResponseMessage response = await OnlineService.Client.GetAsync(uri);
                if (response.StatusCode == HttpStatusCode.OK)
                    IsAuthorized = true;
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    IsAuthorized = false;
                string content = await response.Content.ReadAsStringAsync();
                Works = JsonConvert.DeserializeObject<List<OMWork>>(content);
            }
            catch (Exception exception)
            {
                LocalErrorLogManager.Instance.LogException(exception);
            }
            return Works;
        }
        public async Task<OMWork> GetWorkByObjectID(Guid objectID)
        {
            OMWork Work = new OMWork();
            try
            {
                var uri = new Uri(AppConfig.WebAPIUrl + string.Format("api/Work/{0}", objectID));
                HttpResponseMessage response = await OnlineService.Client.GetAsync(uri);
                if (response.StatusCode == HttpStatusCode.OK)
                    IsAuthorized = true;
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    IsAuthorized = false;
                string content = await response.Content.ReadAsStringAsync();
                Work = JsonConvert.DeserializeObject<OMWork>(content);
            }
            catch (Exception exception)
            {
                LocalErrorLogManager.Instance.LogException(exception);
            }
            return Work;
        }
        public async Task<DataTable> GetWorkCounts()
        {
            DataTable WorkCounts = new DataTable();
            try
            {
                Uri uri = new Uri(AppConfig.WebAPIUrl + "api/WorkCount");
                HttpResponseMessage response = await OnlineService.Client.GetAsync(uri);
                if (response.StatusCode == HttpStatusCode.OK)
                    IsAuthorized = true;
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    IsAuthorized = false;
                string content = await response.Content.ReadAsStringAsync();
                WorkCounts = JsonConvert.DeserializeObject<DataTable>(content);
            }
            catch (Exception exception)
            {
                LocalErrorLogManager.Instance.LogException(exception);
            }
            return WorkCounts;
        }
        public async Task<List<Guid?>> GetOutdatedWorkIDs()
        {
            List<Guid?> outdatedWorkIDs = new List<Guid?>();
            try
            {
                var uri = new Uri(AppConfig.WebAPIUrl + string.Format("api/OutdatedWorks"));
                HttpResponseMessage response = await OnlineService.Client.GetAsync(uri);
                if (response.StatusCode == HttpStatusCode.OK)
                    IsAuthorized = true;
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    IsAuthorized = false;
                string content = await response.Content.ReadAsStringAsync();
                outdatedWorkIDs = JsonConvert.DeserializeObject<List<Guid?>>(content);
            }
            catch (Exception exception)
            {
                LocalErrorLogManager.Instance.LogException(exception);
            }
            return outdatedWorkIDs;
        }

        /// <summary>
        /// No-argument overloads forward to the full versions with no state and every default.
        /// They call the singleton, not this.
        /// </summary>
        public Task<List<OMWork>> GetWorks()
        {
            // A null state is written into the URL as an empty currentActivityName.
            return instance.GetWorks(null);
        }
        public Task<List<OMCase>> GetCases()
        {
            return instance.GetCases(null);
        }
        #endregion

        #region User
        /// <summary>
        /// Returns null when the request or parse fails; the ID goes in the path in its hyphenated
        /// form.
        /// </summary>
        public async Task<OMUser> GetUserByID(Guid id)
        {
            OMUser user = null;
            try
            {
                var uri = new Uri($"{AppConfig.WebAPIUrl}api/User/{id}");
                HttpResponseMessage response = await OnlineService.Client.GetAsync(uri);
                if (response.StatusCode == HttpStatusCode.OK)
                    IsAuthorized = true;
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    IsAuthorized = false;
                string content = await response.Content.ReadAsStringAsync();
                user = JsonConvert.DeserializeObject<OMUser>(content);
            }
            catch (Exception exception)
            {
                LocalErrorLogManager.Instance.LogException(exception);
            }
            return user;
        }
        public async Task<OMVendorUser> GetVendorUserByID(Guid id)
        {
            OMVendorUser user = null;
            try
            {
                var uri = new Uri($"{AppConfig.WebAPIUrl}api/VendorUser/{id}");
                HttpResponseMessage response = await OnlineService.Client.GetAsync(uri);
                if (response.StatusCode == HttpStatusCode.OK)
                    IsAuthorized = true;
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    IsAuthorized = false;
                string content = await response.Content.ReadAsStringAsync();
                user = JsonConvert.DeserializeObject<OMVendorUser>(content);
            }
            catch (Exception exception)
            {
                LocalErrorLogManager.Instance.LogException(exception);
            }
            return user;
        }
        /// <summary>
        /// roleCodes is passed to the server as one query value, unchanged and not encoded.
        /// </summary>
        public async Task<List<OMUser>> GetUsersByRoles(String roleCodes)
        {
            List<OMUser> users = new List<OMUser>();
            try
            {
                var uri = new Uri(AppConfig.WebAPIUrl + $"api/User?roleCodes={roleCodes}");
                HttpResponseMessage response = await OnlineService.Client.GetAsync(uri);
                if (response.StatusCode == HttpStatusCode.OK)
                    IsAuthorized = true;
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    IsAuthorized = false;
                string content = await response.Content.ReadAsStringAsync();
                users = JsonConvert.DeserializeObject<List<OMUser>>(content);
            }
            catch (Exception exception)
            {
                LocalErrorLogManager.Instance.LogException(exception);
            }
            return users;
        }
        #endregion

        #region Error
        /// <summary>
        /// Builds a text report of the exception and all its inner exceptions and posts it with the
        /// user and a timestamp; the empty catch means logging never throws back to the caller.
        /// </summary>
        public async Task LogException(Exception ex, Dictionary<string, string> additionalProperties = null)
        {
            try
            {
                // Form error details
                string errormessage = "";
                // Walks outward to inward, so the outermost message comes first, each followed by
                // its stack trace.
                while (ex != null)
                {
                    errormessage += "Error Message:" + ex.Message.ToString() + "\r\n";
                    // StackTrace is null for an exception that was never thrown; it is then left
                    // empty.
                    errormessage += "Stack Trace  :\r\n" + ex.StackTrace + "\r\n";
                    ex = ex.InnerException;
                }

                // Form request object
                Dictionary<string, string> requestObject = new Dictionary<string, string>();
                // With no logged-in user, the value is null and is sent as JSON null.
                requestObject.Add("User", AppSession.User?.ObjectName);
                requestObject.Add("Datetime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                if (additionalProperties != null)
                {
                    foreach (string key in additionalProperties.Keys)
                    {
                        // Dictionary.Add throws on a repeated key, so an extra property named User
                        // or Datetime stops the report here, and one named Error stops it at the
                        // next Add; the catch then drops the report.
                        requestObject.Add(key, additionalProperties[key]);
                    }
                }
                requestObject.Add("Error", errormessage);

                // post to webAPI for exception logging
                var jsonObject = JsonConvert.SerializeObject(requestObject);
                var content = new StringContent(jsonObject, Encoding.UTF8, "application/json");
                Uri uri = new Uri(AppConfig.WebAPIUrl + string.Format("api/Exception"));
                // The reply is not checked, so a rejected report is lost without notice.
                await OnlineService.Client.PostAsync(uri, content);
            }
            catch { }
        }
        #endregion
        /// <summary>
        /// Uses the vendorapi path instead of api, and unlike the other GET helpers it leaves
        /// IsAuthorized unchanged.
        /// </summary>
        public async Task<List<OMWork>> GetVendorWorks()
        {
            List<OMWork> Works = new List<OMWork>();
            try
            {
                var uri = new Uri(AppConfig.WebAPIUrl + string.Format("vendorapi/Work"));
                HttpResponseMessage response = await OnlineService.Client.GetAsync(uri);
                string content = await response.Content.ReadAsStringAsync();
                Works = JsonConvert.DeserializeObject<List<OMWork>>(content);
            }
            catch (Exception exception)
            {
                LocalErrorLogManager.Instance.LogException(exception);
            }
            return Works;
        }
    }
}
