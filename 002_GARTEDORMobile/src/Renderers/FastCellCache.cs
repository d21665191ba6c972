using System.Collections.Generic;
using Android.Views;
using GARTEDOR.Mobile.Views.Controls;

namespace GARTEDOR.Mobile.Renderers
{
    /// <summary>
    /// The native rows each list has built for its fast cells, so a row the list hands back is
    /// refilled instead of built again.
    /// </summary>
    public class FastCellCache : IFastCellCache
    {
        readonly Dictionary<ViewGroup, ListCache> lists = new Dictionary<ViewGroup, ListCache>();

        public static FastCellCache Instance { get; } = new FastCellCache();

        public ListCache GetCellCache(ViewGroup list)
        {
            lock (lists)
            {
                if (!lists.TryGetValue(list, out var cache))
                {
                    lists[list] = cache = new ListCache();
                }
                return cache;
            }
        }

        public void FlushAllCaches()
        {
            lock (lists)
            {
                lists.Clear();
            }
        }

        public class ListCache
        {
            readonly Dictionary<View, FastCell> cells = new Dictionary<View, FastCell>();

            public bool IsCached(View view) => cells.ContainsKey(view);

            public void CacheCell(FastCell cell, View view) => cells[view] = cell;

            /// <summary>
            /// The cell built with the row now shows the new cell's item.
            /// </summary>
            public void RecycleCell(View view, FastCell newCell) => cells[view].BindingContext = newCell.BindingContext;
        }
    }
}
