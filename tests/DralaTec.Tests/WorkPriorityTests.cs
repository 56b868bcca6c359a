using DralaTec.Converters;
using Xunit;

namespace DralaTec.Tests
{
    // Work detail: the priority a user picks from the list (Low, Medium, High) is stored on the
    // work as its number, and the stored number is shown as the same label.
    public class WorkPriorityTests
    {
        [Fact]
        public void PickedPriorityIsStoredAsItsNumberAndShownAsTheSameLabel()
        {
            var converter = WorkPriorityConverter.Instance;

            Assert.Equal(0, (int?)converter.ConvertBack("Low", null, null, null));
            Assert.Equal(1, (int?)converter.ConvertBack("Medium", null, null, null));
            Assert.Equal(2, (int?)converter.ConvertBack("High", null, null, null));
            Assert.Null(converter.ConvertBack("Urgent", null, null, null));

            for (int priority = 0; priority <= 2; priority++)
            {
                var label = converter.Convert(priority, null, null, null);
                Assert.Equal(priority, (int?)converter.ConvertBack(label, null, null, null));
            }
            Assert.Equal("", converter.Convert(null, null, null, null));
        }
    }
}
