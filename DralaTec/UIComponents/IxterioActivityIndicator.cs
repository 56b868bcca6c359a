/*
 * Spinner that shows a 100 by 100 SVG logo and turns it continuously while IsRunning is true.
 * Setting IsRunning to true starts the rotation loop on a background task, and false or null
 * cancels the logo's animations, which ends the loop.
 */
using System.Threading.Tasks;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    public class IxterioActivityIndicator : ContentView
    {
        private SvgCachedImage Logo;
        public static readonly BindableProperty IsRunningProperty =
            BindableProperty.Create(propertyName: nameof(IsRunning),
                returnType: typeof(bool),
                declaringType: typeof(IxterioActivityIndicator),
                defaultValue: false,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (bindable, old, newValue) =>
                {
                    switch (newValue as bool?)
                    {
                        case true:
                            // The task isn't awaited, so the property change returns at once while
                            // the loop keeps running.
                            Task.Factory.StartNew(async () =>
                            {
                                await ((IxterioActivityIndicator)bindable).RotateLogo();
                            });
                            break;

                        default:
                            ((IxterioActivityIndicator)bindable).CancelRotation();
                            break;
                    }
                });
        public bool IsRunning
        {
            get { return (bool)GetValue(IsRunningProperty); }
            set { SetValue(IsRunningProperty, value); }
        }

        public IxterioActivityIndicator()
        {
            Logo = new SvgCachedImage()
            {
                Source = UIConfig.LogoPath,
                HeightRequest = 100,
                WidthRequest = 100
            };
            Content = Logo;
        }

        /// <summary>
        /// Each pass turns the logo to 360 over 800 ms, then resets Rotation to 0 so the next
        /// RotateTo again covers a full turn. RotateTo yields true when it is cancelled, which is
        /// how CancelRotation ends the loop.
        /// </summary>
        async Task RotateLogo()
        {
            bool success = false;
            while (!success)
            {
                success = await Logo.RotateTo(360, 800, Easing.Linear);
                // The loop runs on a worker thread; the view is changed on the main thread.
                await Device.InvokeOnMainThreadAsync(() => Logo.Rotation = 0);
            }
        }

        private void CancelRotation()
        {
            Logo.CancelAnimations();
        }
    }
}
