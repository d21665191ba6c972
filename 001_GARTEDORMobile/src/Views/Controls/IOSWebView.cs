namespace GARTEDOR.Mobile.Views.Controls
{
    /// <summary>
    /// The web view the iOS renderer draws; it loads Uri.
    /// </summary>
    public class IOSWebView : BaseWebView
    {
    }
}
