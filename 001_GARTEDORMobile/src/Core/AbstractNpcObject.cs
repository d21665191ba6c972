using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GARTEDOR.Mobile.Core
{
    /// <summary>
    /// Base for objects that tell bindings when a property changes.
    /// </summary>
    public abstract class AbstractNpcObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Without a name, the calling property's name is sent.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
