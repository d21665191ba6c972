using System;
using System.Collections.Generic;

namespace GARTEDOR.Mobile.Core
{
    public static class HttpUtilityExtension
    {
        /// <summary>
        /// "token=a%2Bb&error=" gives token = "a+b" and error = "": keys and values are
        /// URL-decoded ("+" stays, as in a token), a key without "=" has an empty value, and a
        /// repeated key keeps its last value.
        /// </summary>
        public static IDictionary<string, string> ParseQueryString(string query)
        {
            var values = new Dictionary<string, string>();
            foreach (var pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var separator = pair.IndexOf('=');
                var key = separator < 0 ? pair : pair.Substring(0, separator);
                var value = separator < 0 ? string.Empty : pair.Substring(separator + 1);
                values[Decode(key)] = Decode(value);
            }
            return values;
        }

        static string Decode(string text) => Uri.UnescapeDataString(text);
    }
}
