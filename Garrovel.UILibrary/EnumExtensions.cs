using System;

namespace Garrovel.UILibrary
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The text that the given description function gives for the value.
        /// </summary>
        public static string GetDescription(this Enum value, Func<object, string> describe)
        {
            return describe(value);
        }
    }
}
