/*
 * Short one- or two-letter equipment status codes, compared as exact strings.
 */
namespace DralaTec.Enums
{
    public class EquipmentStatusCode
    {
        public const string Available = "AV";
        public const string PendingReplacement = "PR";
        public const string PendingWriteOff = "PW";
        public const string Standby = "S";
        public const string WrittenOff = "W";
        public const string Inactive = "IA";
    }
}
