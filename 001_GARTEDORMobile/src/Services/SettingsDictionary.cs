/*
 * Observable string-to-string settings dictionary that only this assembly can build, seeded from
 * an existing dictionary.
 */
using System.Collections.Generic;
using Xamarin.Forms.Internals;

namespace GARTEDOR.Mobile.Services
{
    [Preserve]
    class SettingsDictionary : System.Collections.ObjectModel.ObservableDictionary<string, string>, ISettingsDictionary
    {
        internal SettingsDictionary(IDictionary<string, string> current) : base(current) { }
    }
}
