/*
 * Holds a single role code string constant.
 */
namespace DralaTec.Enums
{
    public class RoleCode
    {
        public const string WorkSupervisor = "WORKSUPERVISOR";
    }
}
