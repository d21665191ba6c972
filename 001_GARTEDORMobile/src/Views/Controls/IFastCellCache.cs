/*
 * Single-method contract for objects whose caches can all be flushed together.
 */
namespace GARTEDOR.Mobile.Views.Controls
{
    public interface IFastCellCache
    {
        void FlushAllCaches();
    }
}
