/*
 * Button that switches look from IsSelected: selected fills the background with the color and uses
 * white text, while unselected is transparent with dark gray text. The color starts as the
 * application's BaseColor resource. Replacing it through Color reapplies the current state at
 * once.
 */
using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    public class SelectableButton : Button
    {
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected),
            typeof(bool), typeof(SelectableButton), false, propertyChanged: (BindableObject bindableObject, object oldValue, object newValue)
            =>
            {
                ((SelectableButton)bindableObject).SetColor((bool)newValue);
            });

        /// <summary>
        /// Read when each button is created, so the BaseColor resource must already be in
        /// Application.Current.Resources.
        /// </summary>
        Color applicableColor = Color.FromHex(Application.Current.Resources["BaseColor"].ToString());

        public SelectableButton()
        {
            BackgroundColor = Color.Transparent;
            TextColor = applicableColor;
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public Color Color
        {
            get => applicableColor;
            set
            {
                applicableColor = value;
                SetColor(IsSelected);
            }
        }

        void SetColor(bool isSelected)
        {
            if (isSelected)
            {
                BackgroundColor = applicableColor;
                TextColor = Color.White;
            }
            else
            {
                BackgroundColor = Color.Transparent;
                TextColor = Color.DarkGray;
            }
        }
    }
}
