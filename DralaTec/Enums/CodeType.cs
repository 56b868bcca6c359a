/*
 * String keys naming code categories; each value is the same as its member name.
 */
namespace DralaTec.Enums
{
    public class CodeType
    {
        public const string TypeOfWork = "TypeOfWork";
        public const string TypeOfService = "TypeOfService";
        public const string TypeOfProblem = "TypeOfProblem";
        public const string CaseType = "CaseType";
        public const string CaseCategory = "CaseCategory";
    }
}
