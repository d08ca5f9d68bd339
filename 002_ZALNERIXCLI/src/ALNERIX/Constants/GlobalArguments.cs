/*
 * Lists the arguments every command accepts, each usage text keyed to the description the help
 * output shows.
 */
namespace ALNERIX.Constants
{
    public static class GlobalArguments
    {
        public static readonly Dictionary<string, string> Arguments = new()
        {
            { "help [command]", "shows this help, or the help of the given commands" },
            { "-theme [name]", "console colours: default, light, dark, solarized or highcontrast" }
        };
    }
}
