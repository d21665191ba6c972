/*
 * Wraps a single public flag, InitialDataLoaded, assigned by the constructor.
 */
namespace GARTEDOR.Mobile.Models.Args
{
    public class MainViewModelArg
    {
        public bool InitialDataLoaded;

        public MainViewModelArg(bool initialDataLoaded)
        {
            InitialDataLoaded = initialDataLoaded;
        }
    }
}
