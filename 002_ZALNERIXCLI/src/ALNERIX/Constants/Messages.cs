/*
 * Prints the missing-or-unknown-subcommand error, then the command's subcommand names and the help
 * command to run.
 */
using ALNERIX.Commands;

namespace ALNERIX.Constants
{
    public static class Messages
    {
        public static void InvalidSubcommand(CommandBase command)
        {
            Theme.WriteErrorLine($"Missing or invalid subcommand for '{command.Name}'.");
            Theme.WriteLine($"Use one of: {string.Join(", ", command.Subcommands.Keys)} (see 'ZALNERIX help {command.Name}')");
        }
    }
}
