/*
 * Five version categories with fixed values 0 to 4; NewInstall, being 0, is the default.
 */
using Xamarin.Essentials;
using GARTEDOR.Mobile.Models;

namespace GARTEDOR.Mobile.Services
{
    public enum AppVersionInfos
    {
        NewInstall = 0,
        MatchesSavedVersion = 1,
        OlderThan18100 = 2,
        Between18100And20120 = 3,
        NewerThan20120 = 4
    }
}
