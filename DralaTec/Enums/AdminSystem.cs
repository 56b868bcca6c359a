/*
 * Groups fixed role code strings and a user type enum in one container class, so callers compare
 * against named constants instead of repeating literal text.
 */
namespace DralaTec.Enums
{
    public class AdminSystem
    {
        public class FMSRoleCodes
        {
            public const string SystemAdmin = "FMSADMIN";
            public const string AdminOfficer = "FMSADMINOFFICER";
            public const string AssetAdmin = "FMSASSETADMIN";
            public const string CallCentre = "FMSCALLCENTRE";
            public const string ContractAdmin = "FMSCONTRACTADMIN";
            public const string Contractor = "FMSCONTRACTOR";
            public const string MaintenanceOfficer = "FMSMAINTENANCEOFFICER";
            public const string Manager = "FMSMANAGER";
            public const string ProcurementAdmin = "FMSPROCUREMENTADMIN";
            public const string SRRequestor = "FMSSRREQUESTOR";
            public const string UserAdmin = "FMSUSERADMIN";
            public const string WorkSupervisor = "FMSWORKSUPERVISOR";
        }

        /// <summary>
        /// No explicit values are given, so the members are numbered 0, 1 and 2 in declaration
        /// order, and reordering them changes any stored number.
        /// </summary>
        public enum UserType
        {
            Vendor,
            Internal,
            Tenant
        }
    }
}
