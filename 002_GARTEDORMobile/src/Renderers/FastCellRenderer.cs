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

[assembly: ExportCell(typeof(FastCell), typeof(GARTEDOR.Mobile.Renderers.FastCellRenderer))]

namespace GARTEDOR.Mobile.Renderers
{
    /// <summary>
    /// Reuses native cells per parent list through FastCellCache, skipping inflation and Forms
    /// renderer setup when Android hands back a recycled view.
    /// </summary>
    public class FastCellRenderer : ViewCellRenderer
    {
        protected override global::Android.Views.View GetCellCore(Xamarin.Forms.Cell item, global::Android.Views.View convertView, ViewGroup parent, Context context)
        {
            var cache = FastCellCache.Instance.GetCellCache(parent);
            var fastCell = item as FastCell;
            var result = convertView;
            // A convertView not from this cache takes the normal path and is then cached.
            if (result != null && cache.IsCached(result))
            {
                // use our cached native item, this avoids extra inflation of the layout, and
                // the renderer identity stuff from forms. 
                cache.RecycleCell(result, fastCell);
            }
            else
            {
                // PrepareCell runs once per cell; an initialized cell keeps its current view.
                if(!fastCell.IsInitialized)
                {
                    // This is a 'hack' to swap out the View property of the ViewCell without
                    // replacing the entire tree below the FastCell. It works, but it's not
                    // ideal since it does not allow dynamic reloading of the real view model
                    // in the case of a ListView/FlowListView painting on a ScrollView.
                    fastCell.PrepareCell();
                }

                result = base.GetCellCore(fastCell, convertView, parent, context);
                cache.CacheCell(fastCell, result);
            }
            return result;
        }
    }
}
