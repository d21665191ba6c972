using System;
using Newtonsoft.Json;

namespace GARTEDOR.Mobile.Core
{
    /// <summary>
    /// Writes byte arrays as base64 strings in JSON and reads them back.
    /// </summary>
    public class Base64JsonConverter : JsonConverter
    {

        public override bool CanConvert(Type objectType)
        {
            // Handles only byte[] and no other types.
            return objectType.Equals(typeof(Byte[]));
        }

        public override object ReadJson(JsonReader reader, Type objectType,
            object existingValue, JsonSerializer serializer)
        {
            // The actual base64 encoded string where the json value is set.
            var value = reader.Value as string;

            // A JSON null, or a token that is not a string, reads back as null.
            if (value != null)
            {
                // Convert base64 Json string to binary array
                return Convert.FromBase64String(value); 
            }

            return null;
        }

        public override void WriteJson(JsonWriter writer, object value,
            JsonSerializer serializer)
        {
            // A null value writes nothing, which can leave the property without a value in the
            // JSON.
            var array = value as byte[];

            //Check to ensure the object is compatible with a binary array
            if (array != null)
            {
                // Convert from binary to base64
                string stringValue = Convert.ToBase64String(array, 0, array.Length);
                writer.WriteValue(stringValue);
            }
        }
    }
}
