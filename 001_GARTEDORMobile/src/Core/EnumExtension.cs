using System;

namespace GARTEDOR.Mobile.Core
{
    public static class EnumExtension
    {
        /// <summary>
        /// Case-insensitive; throws when the text names no value of T.
        /// </summary>
        public static T ParseEnum<T>(this string value) where T : struct
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }

        /// <summary>
        /// Case-insensitive; gives default(T) when the text names no value of T.
        /// </summary>
        public static T TryParseEnum<T>(this string value) where T : struct
        {
            return Enum.TryParse(value, true, out T result) ? result : default(T);
        }
    }
}
