namespace ALNERIX.Services
{
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::System.Collections.Generic.Dictionary<string, object>))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::System.Collections.Generic.List<global::ALNERIX.DTOs.VLaunchParams_Str>))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::ALNERIX.DTOs.VLaunchParams))]
    public partial class PackageDetailsJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext
    {
    }
}
