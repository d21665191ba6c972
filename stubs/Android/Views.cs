// Stands in for Android.Views of Mono.Android: the view tree (measure, layout, clicks), layouts inflated from the app's resources, the texture a camera previews into, the display.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    public enum MeasureSpecMode { Unspecified = 0, Exactly = 0x40000000, AtMost = int.MinValue }

    public enum SurfaceOrientation { Rotation0, Rotation90, Rotation180, Rotation270 }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;

        public event EventHandler Click;

        // The user taps the view.
        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public T FindViewById<T>(int id) where T : View => (T)FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The size is taken from the spec whatever its mode, and no OnMeasure is called;
            // Android lets the view choose its size in onMeasure.
            MeasuredWidth = MeasureSpec.GetSize(widthMeasureSpec);
            MeasuredHeight = MeasureSpec.GetSize(heightMeasureSpec);
        }

        public void Layout(int l, int t, int r, int b)
        {
            int oldWidth = Width, oldHeight = Height;
            var changed = l != Left || t != Top || r != Right || b != Bottom;
            (Left, Top, Right, Bottom) = (l, t, r, b);
            if (Width != oldWidth || Height != oldHeight)
            {
                OnSizeChanged(Width, Height, oldWidth, oldHeight);
            }
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        public static class MeasureSpec
        {
            const int ModeMask = 0x3 << 30;

            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);

            public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;
        }
    }

    public abstract class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        protected ViewGroup(Context context) : base(context) { }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => children[index];

        /// <summary>
        /// No check is made that the child already has a parent; Android throws
        /// IllegalStateException in that case.
        /// </summary>
        public void AddView(View child) => children.Add(child);

        internal override View FindViewTraversal(int id) => base.FindViewTraversal(id) ?? children.Select(c => c.FindViewTraversal(id)).FirstOrDefault(v => v != null);

        protected abstract override void OnLayout(bool changed, int l, int t, int r, int b);

        public class LayoutParams : Java.Lang.Object
        {
            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    // Builds the views of a layout of the app's resources: the layout file is embedded in the app's assembly as
    // "layout/<name>.xml", and its name and view ids are the constants of the app's Resource.Layout and Resource.Id.
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        readonly Context context;

        internal LayoutInflater(Context context) { this.context = context; }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var resources = Android.App.Application.Package.Resources;
            var name = resources.GetNestedType("Layout").GetFields().First(f => f.IsLiteral && (int)f.GetRawConstantValue() == resource).Name;
            using var stream = resources.Assembly.GetManifestResourceStream($"layout/{name}.xml");
            var view = Create(XDocument.Load(stream).Root, resources);
            if (attachToRoot)
            {
                root.AddView(view);
            }
            // The inflated view is returned even when it was attached to root, and root's layout
            // parameters are not applied to it; Android's inflate returns root in that case.
            return view;
        }

        View Create(XElement element, Type resourceClass)
        {
            var type = typeof(View).Assembly.GetType("Android.Views." + element.Name.LocalName) ?? typeof(View).Assembly.GetType("Android.Widget." + element.Name.LocalName, true);
            var view = (View)Activator.CreateInstance(type, context);
            var id = (string)element.Attribute(android + "id");
            if (id != null)
            {
                view.Id = (int)resourceClass.GetNestedType("Id").GetField(id.Substring(id.IndexOf('/') + 1)).GetRawConstantValue();
            }
            foreach (var child in element.Elements())
            {
                ((ViewGroup)view).AddView(Create(child, resourceClass));
            }
            return view;
        }
    }

    // A view showing a stream of frames (a camera preview); its surface is there once the view has a size.
    public class TextureView : View
    {
        SurfaceTexture surface;

        public TextureView(Context context) : base(context) { }

        public ISurfaceTextureListener SurfaceTextureListener { get; set; }

        // The frame on screen.
        public Bitmap Bitmap => surface?.Frame?.Copy() ?? Bitmap.CreateBitmap(Math.Max(Width, 1), Math.Max(Height, 1));

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            // The surface comes with the first size change, and no call ever reaches
            // OnSurfaceTextureUpdated or OnSurfaceTextureDestroyed; Android reports each new frame
            // and the end of the surface when the view is detached.
            if (surface == null)
            {
                surface = new SurfaceTexture();
                SurfaceTextureListener?.OnSurfaceTextureAvailable(surface, w, h);
            }
            else
            {
                SurfaceTextureListener?.OnSurfaceTextureSizeChanged(surface, w, h);
            }
        }

        public interface ISurfaceTextureListener
        {
            void OnSurfaceTextureAvailable(SurfaceTexture surface, int width, int height);
            bool OnSurfaceTextureDestroyed(SurfaceTexture surface);
            void OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height);
            void OnSurfaceTextureUpdated(SurfaceTexture surface);
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    // The device's screen, held upright.
    public class Display : Java.Lang.Object
    {
        public SurfaceOrientation Rotation { get; set; } = SurfaceOrientation.Rotation0;
    }
}
