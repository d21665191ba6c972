/*
 * Renders CustomEntry as a standard entry, then uses JNI to write the CursorColor drawable id into
 * the native TextView's non-public mCursorDrawableRes int field, so the text cursor is drawn with
 * that drawable.
 */
using Android.Content;
using Android.Runtime;
using Android.Widget;
using GARTEDOR.Mobile.Droid;
using GARTEDOR.Mobile.Renderers;
using GARTEDOR.Mobile.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomEntry), typeof(CustomEntryRenderer))]

namespace GARTEDOR.Mobile.Renderers
{
    /// <summary>
    /// Entry is not allowed to have native functions so this is needed to change the "typing" cursor color.
    /// </summary>
    public class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                ModifyCursorColor();
            }
        }

        private void ModifyCursorColor()
        {
            // Looks up the field by name and JNI signature "I" (int) on android.widget.TextView.
            // The lookup depends on that field existing in the platform's TextView.
            var textNativeField = JNIEnv.GetFieldID(
                JNIEnv.FindClass(typeof(TextView)),
                "mCursorDrawableRes",
                "I"
            );

            JNIEnv.SetField(
                Control.Handle,
                textNativeField,
                Resource.Drawable.CursorColor
            );
        }
    }
}
