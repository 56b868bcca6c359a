/*
 * Button variant whose background stays transparent in both states. IsSelected only switches the
 * text between the active color when selected and gray when not. The active color starts as the
 * application's BaseColor resource, and setting Color reapplies the current state at once.
 */
using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    public class SelectableButtonTransparent : Button
    {
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected),
            typeof(bool), typeof(SelectableButtonTransparent), false, propertyChanged: (BindableObject bindableObject, object oldValue, object newValue)
            =>
            {
                ((SelectableButtonTransparent)bindableObject).SetColor((bool)newValue);
            });

        /// <summary>
        /// Evaluated per instance at construction, so the BaseColor resource must exist by then.
        /// </summary>
        Color applicableColor = Color.FromHex(Application.Current.Resources["BaseColor"].ToString());

        public SelectableButtonTransparent()
        {
            BackgroundColor = Color.Transparent;
            TextColor = Color.Gray;
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public Color Color
        {
            get => applicableColor;
            // Setting Color while unselected keeps the gray text; the new color shows only once
            // the button is selected.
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
                BackgroundColor = Color.Transparent;
                TextColor = applicableColor;
            }
            else
            {
                BackgroundColor = Color.Transparent;
                TextColor = Color.Gray;
            }
        }
    }
}
