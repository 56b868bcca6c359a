/*
 * Shows a nullable date and time as a formatted label and edits it through a hidden date picker
 * followed by a hidden time picker. A tap focuses the date picker. When the date picker loses
 * focus, its date is kept and the time picker is focused. When the time picker loses focus, the
 * kept date plus the chosen time is written to DateTime. Each change to DateTime, whether from a
 * binding or from that write, is copied into both pickers and re-rendered through UpdateDateTime.
 */
using System;
using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    public class IconCaptionDatePicker : IconCaptionUIBase
	{
        public static readonly BindableProperty DateTimeProperty =
            BindableProperty.Create("DateTime", typeof(DateTime?), typeof(IconCaptionDatePicker), null, BindingMode.TwoWay,
                propertyChanged: HandleDateTimeChanged);
        public DateTime? DateTime 
        {
			get
			{
				return (DateTime?)GetValue(DateTimeProperty);
			}

			set
			{
				SetValue(DateTimeProperty, value);
			}
		}

        /// <summary>
        /// A null value resets the pickers to today and the current time, so the next edit starts
        /// from now, while UpdateDateTime clears the label.
        /// </summary>
        private static void HandleDateTimeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            IconCaptionDatePicker p = bindable as IconCaptionDatePicker;
            if (newValue == null)
            {
                p.datePicker.Date = System.DateTime.Today;
                p.timePicker.Time = System.DateTime.Now.TimeOfDay;
            }
            else
            {
                p.datePicker.Date = ((DateTime)newValue).Date;
                p.timePicker.Time = ((DateTime)newValue).TimeOfDay;
            }
            p.UpdateDateTime();
        }

        private StackLayout dateTimeStack;
        private DatePicker datePicker;
        private TimePicker timePicker;
        private Label dateTimeLabel;

        /// <summary>
        /// Date taken from the date picker and held until the time picker closes.
        /// </summary>
        private DateTime date { get; set; }
		private TimeSpan timeSpan { get; set; }
        private string placeholder = "";
        public string Placeholder 
        {
            set
            {
                this.placeholder = value;
            }
        }

        /// <summary>
        /// Custom format for the label; when null, UpdateDateTime uses the day-month-year pattern.
        /// </summary>
        public string DateTimeFormat;
        public IconCaptionDatePicker()
		{
			dateTimeStack = new StackLayout()
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(4, 0)
			};
            datePicker = new DatePicker()
            {
                IsVisible = false,
                Date = date
            };
			datePicker.Unfocused += datePickerUnfocused;

            timePicker = new TimePicker()
            {
                IsVisible = false,
                Time = timeSpan
            };
            timePicker.Unfocused += timePickerUnfocused;

            dateTimeLabel = new Label();

			UpdateDateTime();

			dateTimeStack.Children.Add(datePicker);
			dateTimeStack.Children.Add(timePicker);
			dateTimeStack.Children.Add(dateTimeLabel);
			// Places the stack in column 1, row 1 of the base grid.
			Children.Add(dateTimeStack, 1, 2, 1, 2);

			TapGestureRecognizer tap = new TapGestureRecognizer();
			tap.Tapped += viewTapped;

			GestureRecognizers.Add(tap);

			PropertyChanged += delegate(object sender, System.ComponentModel.PropertyChangedEventArgs e)
			{
				dateTimeLabel.TextColor = IsEnabled ? Color.Black : Color.Gray;
			};
		}

		/// <summary>
		/// Does nothing when disabled; otherwise it opens the date picker at today if no value is
		/// set, which starts the date-then-time sequence.
		/// </summary>
		public void viewTapped(object sender, EventArgs e)
		{
            if (!this.IsEnabled)
            {
                return;
            }

			if (!DateTime.HasValue)
			{
				datePicker.Date = System.DateTime.Today;
			}

			datePicker.Focus();
		}

        public void datePickerUnfocused(object sender, EventArgs e)
        {
            date = ((DatePicker)sender).Date;
            // Unfocusing a focused time picker raises timePickerUnfocused, which commits the
            // stored date with that picker's current time.
            if (timePicker.IsFocused)
            {
                timePicker.Unfocus();
            }

            if (!DateTime.HasValue)
			{
                timePicker.Time = System.DateTime.Now.TimeOfDay;
			}

            timePicker.Focus();
        }

        public void timePickerUnfocused(object sender, EventArgs e)
        {
            timeSpan = ((TimePicker)sender).Time;
            // A date at midnight plus a time of 14:30 gives that day at 14:30. An unchanged value
            // raises no property change, so the call below still refreshes the label.
            DateTime = date.Add(timeSpan);

            UpdateDateTime();
        }

        public void UpdateDateTime()
        {
            if (!DateTime.HasValue)
            {
                dateTimeLabel.Text = null;
            }
            else
            {
                // A null format builds "{0:dd-MMM-yyyy HH:mm:ss}", which gives a two-digit day, a
                // month abbreviation in the current culture, and 24-hour time.
                string formatString = "{0:" + (DateTimeFormat ?? "dd-MMM-yyyy HH:mm:ss") + "}";
                dateTimeLabel.Text = string.Format(formatString, DateTime);
            }
        }

		protected override void UpdateFontSize(double size)
		{
			dateTimeLabel.FontSize = size;
		}
    }
}
