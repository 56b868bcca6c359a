using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    /// <summary>
    /// Frame used for the section boxes of the pages.
    /// </summary>
    public class UIFrame : Frame
    {
        public UIFrame()
        {
        }
    }
}
