using System.Reflection;

namespace ALNERIX.PackageEnums
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Returns the EnumStringValue of the value, or its name when it has none.
        /// </summary>
        public static string GetStringValue(this Enum value)
        {
            // An undefined value such as (E)5 has no matching field, so its numeric text "5" is
            // returned.
            return value.GetType().GetField(value.ToString())?.GetCustomAttribute<EnumStringValueAttribute>()?.Value ?? value.ToString();
        }
    }
}
