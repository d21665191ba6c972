/*
 * Provides two pieces for Android list cells. FlowListViewInternalCellRenderer renders a view cell
 * normally, then makes the hosting ListView's selector and cache colour hint transparent.
 * NativeCell is a ViewGroup that prepares a FastCell and hosts the native renderer of its Forms
 * view. NativeCell lays that Forms view out itself whenever its native size changes.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using GARTEDOR.Mobile.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Object = Java.Lang.Object;
using ListView = Android.Widget.ListView;
using Android.Widget;
using System.Collections.Concurrent;
using Android.OS;

namespace GARTEDOR.Mobile.Renderers
{
    public class FlowListViewInternalCellRenderer : ViewCellRenderer
    {
        protected override global::Android.Views.View GetCellCore(Xamarin.Forms.Cell item, global::Android.Views.View convertView, ViewGroup parent, Context context)
        {
            var view = base.GetCellCore(item, convertView, parent, context);
            if (parent is ListView listView)
            {
                listView.SetSelector(Android.Resource.Color.Transparent);
                listView.CacheColorHint = global::Android.Graphics.Color.Transparent;
            }
            return view;
        }
    }

    /// <summary>
    /// This follows closely to ViewCell, with the exception that it keeps a reference
    /// to the fast cell and lays out its Forms view whenever the native size changes.
    /// </summary>
    internal sealed partial class NativeCell : ViewGroup, INativeElementView
    {
        private Size _lastSize;

        public NativeCell(Context context, FastCell fastCell) : base(context)
        {
            FastCell = fastCell;

            // PrepareCell is called before fastCell.View is read to create the renderer.
            fastCell.PrepareCell();

            var renderer = Platform.CreateRendererWithContext(fastCell.View, context);
            AddView(renderer.View);
        }

        public FastCell FastCell { get; set; }
        public Element Element => FastCell;

        /// <summary>
        /// Left empty; the child Forms view is laid out in OnSizeChanged instead.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            var newSize = new Size(w, h);
            // The default _lastSize is 0x0, so the first size always triggers layout. For example,
            // a change to 1080x200 lays out, and a repeated 1080x200 is skipped.
            if (_lastSize.Equals(Size.Zero) || !_lastSize.Equals(newSize))
            {
                // Only Layout-derived views are laid out here. For other views, _lastSize is still
                // updated.
                var layout = FastCell.View as Layout<Xamarin.Forms.View>;
                if (layout != null)
                {
                    layout.Layout(new Rectangle(0, 0, w, h));
                    layout.ForceLayout();
                    FixChildLayouts(layout);
                }
                _lastSize = newSize;
            }
        }
    }
}
