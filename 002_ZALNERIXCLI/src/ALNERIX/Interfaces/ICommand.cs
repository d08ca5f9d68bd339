/*
 * The contract every CLI command implements: help text, named subcommands, options keyed by flag,
 * and Execute.
 */
using System.Collections.Generic;

namespace ALNERIX.Interfaces {
    public interface ICommand
    {
        string Description { get; }
        Dictionary<string, ICommand> Subcommands { get; }
        Dictionary<string, CommandOption> Options { get; }
        void Execute(string[] args);
    }
}
