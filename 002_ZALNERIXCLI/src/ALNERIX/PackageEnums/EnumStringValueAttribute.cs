namespace ALNERIX.PackageEnums
{
    /// <summary>
    /// The text an enum value stands for (in the metadata file, in folder names).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumStringValueAttribute : Attribute
    {
        /// <summary>
        /// Read by GetStringValue, and only allowed on fields, which is what enum members are.
        /// </summary>
        public EnumStringValueAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
