using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    /// <summary>
    /// Icon button that draws its text with the Font Awesome font over a transparent background.
    /// </summary>
    public class FontAwesomeButton : Button
    {
        public FontAwesomeButton()
        {
            // Set the custom font
            this.FontFamily = "Font Awesome 5 Free";

            // No background color
            this.BackgroundColor = Color.Transparent;
        }

    }
}
