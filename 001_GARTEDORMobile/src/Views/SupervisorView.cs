namespace GARTEDOR.Mobile.Views
{
    /// <summary>
    /// The approvals portal: SupervisorViewModel is a NeoWebViewModel, shown by the same web page.
    /// </summary>
    public class SupervisorView : NeoWebView
    {
    }
}
