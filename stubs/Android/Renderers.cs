// Stands in for the renderer side of Xamarin.Forms.Platform.Android: renderers pair a Forms element with a native view of the stand-in's
// view tree (nothing draws), created through the registrations of [assembly: ExportRenderer]/[ExportCell].
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;
using AWebView = Android.Webkit.WebView;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }
        AView View { get; }
        void SetElement(VisualElement element);
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) =>
            global::Android.Graphics.Color.Argb((int)(self.A * 255), (int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255));
    }

    public static class Platform
    {
        static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

        // The renderer the element has while it is on screen, or null.
        public static IVisualElementRenderer GetRenderer(VisualElement bindable) => (IVisualElementRenderer)bindable.GetValue(RendererProperty);

        public static void SetRenderer(VisualElement bindable, IVisualElementRenderer value) => bindable.SetValue(RendererProperty, value);

        // The renderer registered for the element's type (or its nearest base type), bound to the element.
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context) ?? new DefaultRenderer(context);
            renderer.SetElement(element);
            return renderer;
        }
    }

    public class VisualElementRenderer<TElement> : FormsViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        public VisualElementRenderer(Context context) : base(context) { }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        AView IVisualElementRenderer.View => this;

        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            // The element is cast to TElement, so a wrong type throws InvalidCastException, where
            // Xamarin.Forms throws ArgumentException; values reach the native control only when
            // the element is set, because this stub does not listen to the element's
            // PropertyChanged as Xamarin.Forms renderers do.
            Element = (TElement)element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) => ElementChanged?.Invoke(this, e);

        // Lays the native views out again in the bounds they have.
        public virtual void UpdateLayout() => Layout(Left, Top, Right, Bottom);

        // Every child fills the renderer.
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            for (var i = 0; i < ChildCount; i++)
            {
                GetChildAt(i).Layout(0, 0, r - l, b - t);
            }
        }
    }

    // The base of the native views Forms creates.
    public abstract class FormsViewGroup : ViewGroup
    {
        protected FormsViewGroup(Context context) : base(context) { }
    }

    class DefaultRenderer : VisualElementRenderer<VisualElement>
    {
        public DefaultRenderer(Context context) : base(context) { }
    }

    public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }
    }

    public class PageRenderer : VisualElementRenderer<Page>
    {
        public PageRenderer(Context context) : base(context) { }
    }

    public class FormsEditText : EditText
    {
        public FormsEditText(Context context) : base(context) { }
    }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            if (Control == null && e.NewElement != null)
            {
                SetNativeControl(new FormsEditText(Context));
            }
            if (e.NewElement != null)
            {
                Control.Text = e.NewElement.Text;
                Control.Hint = e.NewElement.Placeholder;
                Control.IsPassword = e.NewElement.IsPassword;
            }
            base.OnElementChanged(e);
        }
    }

    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        public LabelRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            if (Control == null && e.NewElement != null)
            {
                SetNativeControl(new TextView(Context));
            }
            if (e.NewElement != null)
            {
                Control.Text = e.NewElement.Text;
                if (e.NewElement.MaxLines > 0)
                {
                    Control.SetMaxLines(e.NewElement.MaxLines);
                }
            }
            base.OnElementChanged(e);
        }
    }

    public class WebViewRenderer : ViewRenderer<WebView, AWebView>
    {
        public WebViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            if (Control == null && e.NewElement != null)
            {
                SetNativeControl(new AWebView(Context));
            }
            // Only a UrlWebViewSource is loaded; Xamarin.Forms also loads an HtmlWebViewSource,
            // which this stub leaves blank.
            if (e.NewElement?.Source is UrlWebViewSource source)
            {
                Control.LoadUrl(source.Url);
            }
            base.OnElementChanged(e);
        }
    }

    public abstract class CellRenderer : IRegisterable
    {
        // The native row of a list for the cell, reusing convertView when the list hands one back.
        public AView GetCell(Cell item, AView convertView, ViewGroup parent, Context context) => GetCellCore(item, convertView, parent, context);

        protected abstract AView GetCellCore(Cell item, AView convertView, ViewGroup parent, Context context);
    }

    public class ViewCellRenderer : CellRenderer
    {
        // A row holding the renderer of the cell's view.
        protected override AView GetCellCore(Cell item, AView convertView, ViewGroup parent, Context context)
        {
            // convertView and parent are ignored, so each call builds a new row and a new
            // renderer, whereas Xamarin.Forms reuses the row the list hands back.
            var row = new FrameLayout(context);
            row.AddView(Platform.CreateRendererWithContext(((ViewCell)item).View, context).View);
            return row;
        }
    }
}
