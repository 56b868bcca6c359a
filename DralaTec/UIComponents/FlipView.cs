/*
 * Card that shows one of two child views and swaps them with a turn about the Y axis. Tapping the
 * holder stack toggles IsFlipped, whose change callback runs a quarter-turn out, swaps visibility
 * while the card is edge-on, then runs a quarter-turn back. Both NormalView and FlippedView must
 * be assigned before IsFlipped changes, because the flip methods dereference both.
 */
using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    public class FlipView : ContentView
    {
        public static readonly BindableProperty IsFlippedProperty =
            BindableProperty.Create("IsFlipped", typeof(bool), typeof(FlipView), false, BindingMode.OneWay, null, IsFlippedPropertyChanged);

        readonly StackLayout _holder;

        public FlipView()
        {
            _holder = new StackLayout();
            _holder.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => IsFlipped = !IsFlipped)
            });
            Content = _holder;
        }

        public bool IsFlipped
        {
            get => (bool)GetValue(IsFlippedProperty);
            set => SetValue(IsFlippedProperty, value);
        }

        Xamarin.Forms.View normalView;
        public Xamarin.Forms.View NormalView
        {
            get => normalView;
            // Each set appends to the holder without removing a previous view. Visibility is taken
            // from the current IsFlipped, so only one of the pair shows.
            set
            {
                normalView = value;
                normalView.IsVisible = !IsFlipped;
                _holder.Children.Add(normalView);
            }
        }

        Xamarin.Forms.View flippedView;
        public Xamarin.Forms.View FlippedView
        {
            get => flippedView;
            set
            {
                flippedView = value;
                flippedView.IsVisible = IsFlipped;
                _holder.Children.Add(flippedView);
            }
        }

        static void IsFlippedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable == null || !(bindable is FlipView))
            {
                return;
            }

            // True flips to the back view; false or a value that isn't a bool returns to the
            // normal one.
            if (newValue is bool isFlipped && isFlipped)
            {
                ((FlipView)bindable).FlipFromNormal();
            }
            else
            {
                ((FlipView)bindable).FlipToNormal();
            }
        }

        private async void FlipFromNormal()
        {
            await FrontToBackRotate();
            NormalView.IsVisible = false;
            FlippedView.IsVisible = true;
            await BackToFrontRotate();
        }

        private async void FlipToNormal()
        {
            await FrontToBackRotate();
            NormalView.IsVisible = true;
            FlippedView.IsVisible = false;
            await BackToFrontRotate();
        }

        /// <summary>
        /// Cancels any running turn, jumps to 360 and turns to 270 over 500 ms, leaving the card
        /// edge-on so the view swap isn't seen.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> FrontToBackRotate()
        {
            this.CancelAnimations();
            RotationY = 360;
            await this.RotateYTo(270, 500, Easing.Linear);
            return true;
        }

        private async System.Threading.Tasks.Task<bool> BackToFrontRotate()
        {
            this.CancelAnimations();
            // Starts at 90, the mirrored edge-on angle, and turns to 0 so the card ends face-on.
            RotationY = 90;
            await this.RotateYTo(0, 500, Easing.Linear);
            return true;
        }
    }
}
