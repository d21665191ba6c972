using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GARTEDOR.Mobile.Models
{
    /// <summary>
    /// Activation token issued by the server. The app reads none of its fields: it keeps them as
    /// the server sent them and posts them back to sign in.
    /// </summary>
    public class TokenModel
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Fields { get; set; } = new Dictionary<string, JToken>();
    }
}
