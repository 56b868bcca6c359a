// Stands in for Android.Views.View and Android.Widget (TextView, EditText, Button): the native
// controls that the Xamarin.Forms renderers hold. Nothing draws them here; they keep what is set.
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public virtual bool VerticalScrollBarEnabled { get; set; }

        /// <summary>
        /// Only stores the four values, unlike Android's View, which also asks for a new layout and
        /// a redraw when the padding changes.
        /// </summary>
        public virtual void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Context context) : base(context)
        {
        }

        public int MaxLines { get; private set; } = int.MaxValue;

        public virtual Typeface Typeface { get; set; }

        public virtual void SetMaxLines(int maxLines)
        {
            MaxLines = maxLines;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            VerticalScrollBarEnabled = true;
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }
}
