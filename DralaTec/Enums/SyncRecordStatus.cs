/*
 * Sync status texts, some containing spaces, compared as exact strings.
 */
namespace DralaTec.Enums
{
    public class SyncRecordStatus
    {
        public const string Failed = "Failed";
        public const string NetworkError = "Network Error";
        public const string Pending = "Pending";
        public const string Successful = "Successful";
        public const string ObjectModified = "Object has been modified";
        public const string WorkflowError = "Workflow Error";
    }
}
