/*
 * Holds shared asset file names and the base color, which is read from application resources once,
 * when the class is first used.
 */
using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    public class UIConfig
    {
        public const string LogoPath = "ixterio_logo.svg";
        public const string AddButtonSvgPath = "addPhoto.svg";
        public static Color BaseColor = Color.FromHex(Application.Current.Resources["BaseColor"].ToString());
        UIConfig()
        {
        }
    }
}
