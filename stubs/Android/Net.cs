// Stands in for Android.Net.Uri of Mono.Android: a parsed URI reference, as in "com.mykds://activateMobile?token=x".
namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
            var schemeEnd = text.IndexOf(':');
            Scheme = schemeEnd > 0 ? text.Substring(0, schemeEnd) : null;
            var rest = schemeEnd > 0 ? text.Substring(schemeEnd + 1) : text;
            var fragment = rest.IndexOf('#');
            if (fragment >= 0)
            {
                rest = rest.Substring(0, fragment);
            }
            var query = rest.IndexOf('?');
            if (query >= 0)
            {
                Query = System.Uri.UnescapeDataString(rest.Substring(query + 1));
                rest = rest.Substring(0, query);
            }
            // Android's getAuthority also decodes the authority; this stub does not.
            if (rest.StartsWith("//"))
            {
                var pathStart = rest.IndexOf('/', 2);
                Authority = pathStart < 0 ? rest.Substring(2) : rest.Substring(2, pathStart - 2);
            }
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Scheme { get; }
        public string Authority { get; }
        // Decoded, as Android's getQuery() returns it.
        public string Query { get; }

        public override string ToString() => text;
    }
}
