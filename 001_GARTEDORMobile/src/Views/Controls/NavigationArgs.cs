using System;

namespace GARTEDOR.Mobile.Views.Controls
{
    /// <summary>
    /// A navigation the web view is about to make; setting Cancel stops it.
    /// </summary>
    public class NavigationArgs : EventArgs
    {
        public Uri Uri { get; set; }

        public bool Cancel { get; set; }
    }
}
