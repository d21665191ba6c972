using System.Collections.Generic;

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// The keys and values held by ISettings.
    /// </summary>
    public interface ISettingsDictionary : IDictionary<string, string>
    {
    }
}
