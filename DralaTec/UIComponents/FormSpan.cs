
/*
 * Form layout span values: Half is 0 and Full is 1.
 */
namespace DralaTec.UIComponents
{
    public enum FormSpan
    {
        Half = 0,
        Full = 1,
    }
}
