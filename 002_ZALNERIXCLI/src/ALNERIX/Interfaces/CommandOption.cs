namespace ALNERIX.Interfaces
{
    /// <summary>
    /// An option of a command; ApplicableSubCommands null means it belongs to the command itself.
    /// </summary>
    public class CommandOption
    {
        /// <summary>
        /// The list is stored as given, so later changes to it show through.
        /// </summary>
        public CommandOption(string description, List<string>? applicableSubCommands = null)
        {
            Description = description;
            ApplicableSubCommands = applicableSubCommands;
        }

        public string Description { get; }
        public List<string>? ApplicableSubCommands { get; }
    }
}
