using System.Collections.Generic;

namespace GARTEDOR.Mobile
{
    /// <summary>
    /// MvvmHelpers' collection with range adds and replaces (one change notification per range),
    /// under the name the app uses.
    /// </summary>
    public class ObservableRangeCollection<T> : MvvmHelpers.ObservableRangeCollection<T>
    {
        public ObservableRangeCollection()
        {
        }

        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection)
        {
        }
    }
}
