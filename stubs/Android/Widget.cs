// Stands in for Android.Widget of Mono.Android: text views and edit fields, lists, frame layouts and toasts.
using Android.App;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        // The cursor drawable, a private field of Android's TextView that apps reach through JNI.
        int mCursorDrawableRes;

        public TextView(Context context) : base(context) { }

        public string Text { get; set; }
        public string Hint { get; set; }
        public float LineSpacingExtra { get; private set; }
        public float LineSpacingMultiplier { get; private set; } = 1;
        public int MaxLines { get; private set; } = int.MaxValue;
        public bool SingleLine { get; private set; }
        public int CursorDrawable => mCursorDrawableRes;

        public void SetLineSpacing(float add, float mult) => (LineSpacingExtra, LineSpacingMultiplier) = (add, mult);

        public void SetSingleLine(bool singleLine)
        {
            SingleLine = singleLine;
            MaxLines = singleLine ? 1 : int.MaxValue;
        }

        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }

        // Typed characters are shown as dots.
        public bool IsPassword { get; set; }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }

        // Every child fills the frame.
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            for (var i = 0; i < ChildCount; i++)
            {
                // Children fill the frame whatever their measured size, unlike Android's
                // FrameLayout, which places them by gravity and margins.
                GetChildAt(i).Layout(0, 0, r - l, b - t);
            }
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class ListView : ViewGroup
    {
        public ListView(Context context) : base(context) { }

        // Rows one under the other.
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            var top = 0;
            for (var i = 0; i < ChildCount; i++)
            {
                var row = GetChildAt(i);
                row.Layout(0, top, r - l, top + row.MeasuredHeight);
                top += row.MeasuredHeight;
            }
        }

        public int Selector { get; private set; }
        public Android.Graphics.Color CacheColorHint { get; set; }

        public void SetSelector(int resID) => Selector = resID;
    }

    public enum ToastLength { Short, Long }

    public class Toast : Java.Lang.Object
    {
        Toast(string text, ToastLength duration)
        {
            Text = text;
            Duration = duration;
        }

        public string Text { get; }
        public ToastLength Duration { get; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, duration);

        public void Show() => DeviceScreen.ShowToast(Text);
    }
}
