using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GARTEDOR.Mobile.Core;

namespace GARTEDOR.Mobile.Models
{
    /// <summary>
    /// Base of the data models: change notification plus the Init hook the page locator calls.
    /// </summary>
    public abstract class Model : AbstractNpcObject, IModel
    {
        public virtual void Init(object args)
        {
        }

        /// <summary>
        /// Stores the value and notifies only when it differs from the current one.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
