/*
 * Carousel page that adds no behavior of its own.
 */
using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    public class BaseCarouselPage : CarouselPage
    {
        public BaseCarouselPage()
        {
        }
    }
}
