/*
 * Carries a single settable double value named smallFont, with no behaviour.
 */
namespace DralaTec.Models
{
    public class MobileSettings
    {

        public double smallFont {get; set;}
    }
}
