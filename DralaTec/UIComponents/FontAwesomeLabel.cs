using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    /// <summary>
    /// Icon label that draws its text with the Font Awesome font, as FontAwesomeButton does for buttons.
    /// </summary>
    public class FontAwesomeLabel : Label
    {
        public FontAwesomeLabel()
        {
            // Set the custom font
            this.FontFamily = "Font Awesome 5 Free";
        }

    }
}
