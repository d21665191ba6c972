/*
 * Implementing models receive untyped initialization arguments through a single Init call.
 */
using GARTEDOR.Mobile.Models;

namespace GARTEDOR.Mobile.Models
{
    public interface IModel
    {
        void Init(object args);
    }
}
