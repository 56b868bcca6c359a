/*
 * Search bar subclass that adds nothing to SearchBar's behavior.
 */
using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    public class ExtendedSearchBar : SearchBar
    {
        public ExtendedSearchBar()
        {
        }

    }
}
