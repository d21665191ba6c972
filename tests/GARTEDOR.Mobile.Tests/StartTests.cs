/*
 * Starts the app with no home folder given and waits for the welcome screen.
 */
using GARTEDOR.Mobile.Views;
using Xunit;

namespace GARTEDOR.Mobile.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsWelcome()
        {
            AppHost.Start();
            AppHost.WaitForScreen<AppStarterView>();
        }
    }
}
