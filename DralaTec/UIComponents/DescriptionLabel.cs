/*
 * Label subclass that adds nothing to Label's behavior.
 */
using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    public class DescriptionLabel : Label
    {
        public DescriptionLabel()
        {
        }
    }
}
