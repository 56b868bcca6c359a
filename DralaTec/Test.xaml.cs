/*
 * Code-behind whose constructor only loads the compiled XAML markup.
 */
using Xamarin.Forms.Xaml;

namespace DralaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Test
    {
        public Test()
        {
            InitializeComponent();
        }
    }
}
