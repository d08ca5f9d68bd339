/*
 * Keeps a table of named commands, dispatches a command line to the matching one, and prints help.
 * Execute lowercases the first argument, looks it up and hands the rest of the arguments to that
 * command. When there are no arguments or no match, it falls back to ShowHelp. ShowHelp prints a
 * versioned header and the global arguments, then each command with its description, its general
 * options, and its subcommands with the options tied to them.
 */
using ALNERIX.Interfaces;
using ALNERIX.Constants;
using Sollarex;
using System;

namespace ALNERIX.Services;

public class CommandRegistry : ICommandRegistry
{
    /// <summary>
    /// Maps command names to their handlers. Lookups elsewhere lowercase the incoming word, so only
    /// lowercase keys are ever matched.
    /// </summary>
    private readonly Dictionary<string, ICommand> _commands = new();
    private IAppSettings _appSettings;

    public CommandRegistry(IAppSettings appSettings)
    {
        _appSettings = appSettings;
    }

    /// <summary>
    /// Registering a name that already exists replaces the earlier command instead of throwing.
    /// </summary>
    public void RegisterCommand(string name, ICommand command)
    {
        _commands[name] = command;
    }

    /// <summary>
    /// Prints the product label on a gray background, then restores the theme background before
    /// writing the four coloured letters. The foreground colour is left green afterwards.
    /// </summary>
    private void WriteSollarex()
    {
        Console.BackgroundColor = ConsoleColor.Gray;
        Console.ForegroundColor = ConsoleColor.White;
        Console.Write("Sollarex");
        Console.BackgroundColor = Theme.GetBackgroundColor();
        Console.Write(" ");
        Console.ForegroundColor = ConsoleColor.Cyan;
        Console.Write("V");
        Console.ForegroundColor = ConsoleColor.Red;
        Console.Write("L");
        Console.ForegroundColor = ConsoleColor.Yellow;
        Console.Write("E");
        Console.ForegroundColor = ConsoleColor.Green;
        Console.Write("D");
    }

    /// <summary>
    /// With no args, the general header and every command are printed. With args, only the named
    /// commands are shown, and the header appears only if one of the args is "help".
    /// </summary>
    public void ShowHelp(string[]? args = null)
    {
        var commandsToShow = _commands;
        bool showGeneral = true;
        
        if (args != null)
        {
            // If parameters are provided, only show help for those commands
            showGeneral = false; 
            var filteredCommands = new Dictionary<string, ICommand>();
            
            foreach (var arg in args)
            {
                if (arg.ToLower() == "help") showGeneral = true;
                
                // A repeated known name is skipped silently: the first condition fails, and the
                // second check also finds the name already collected.
                if (_commands.ContainsKey(arg.ToLower()) && !filteredCommands.ContainsKey(arg.ToLower()))
                {
                    filteredCommands.Add(arg.ToLower(), _commands[arg.ToLower()]);
                    continue;
                }
                if (!filteredCommands.ContainsKey(arg.ToLower()))
                {
                    Theme.WriteErrorLine($"Unknown command: {arg}");
                }
            }
            
            // If none of the args named a known command, commandsToShow stays as the full table.
            // For example, an args list of only unknown words prints the error lines and then
            // lists every command.
            if (filteredCommands.Count > 0)
            {
                commandsToShow = filteredCommands;
            }
        }

        if (showGeneral)
        {
            WriteSollarex();
            Theme.Write($" Command Line Interface -- Version: {_appSettings.CLIVersionMajor}.{_appSettings.CLIVersionMinor}.{_appSettings.CLIVersionBuild}\n");
            Theme.Write("\n    Usage: ZALNERIX <command> <subcommand> [options]\n");

            // Show Global Options
            Theme.WriteHeadLine("\n Global Arguments:\n");
            foreach (var (arg, description) in GlobalArguments.Arguments)
            {
                Theme.WriteSub($"       {arg}");
                Theme.Write($" : {description}\n");
            }
            Theme.WriteLine("");
            Theme.WriteHeadLine(" Commands:\n");
        }
        
        foreach (var (commandName, command) in commandsToShow)
        {
            Theme.WriteHead($" {commandName}");
            Theme.Write($" : {command.Description}\n\n");
            if (command.Options != null && command.Options.Count > 0)
            {
                var commandWithoutSubcommand = new Dictionary<string, CommandOption>();
                // Options whose ApplicableSubCommands is null belong to the command itself; the
                // rest are printed later under each subcommand they name.
                foreach (var item in command.Options)
                {
                    if (item.Value.ApplicableSubCommands == null)
                    {
                        commandWithoutSubcommand.Add(item.Key,item.Value);
                    }
                }
                if (commandWithoutSubcommand.Count > 0)
                {
                    // The heading is singular for exactly one entry and plural otherwise.
                    Theme.WriteSubLine($"   {(commandWithoutSubcommand.Count > 1 ? ("Options") : ("Option"))}");
                    foreach (var (optionName, option) in commandWithoutSubcommand)
                    {
                        Theme.WriteMark($"      {optionName}");
                        Theme.Write($" : {option.Description}\n");
                    }
                }
                Theme.WriteLine(""); 
            }

            if (command.Subcommands != null && command.Subcommands.Count > 0)
            {

                Theme.WriteSubLine($"   {(command.Subcommands.Count > 1 ? ("Subcommands") : ("Subcommand"))}");
                foreach (var (subName, subCommand) in command.Subcommands)
                {
                    Theme.WriteWarn($"      {subName}");
                    Theme.Write($" : {subCommand.Description}\n");
                    // Collects the command options whose ApplicableSubCommands lists this
                    // subcommand name, so one option can appear under several subcommands.
                    var filteredOptions = new Dictionary<string, CommandOption>();
                    foreach (var item in command.Options)
                    {
                        if ((item.Value.ApplicableSubCommands != null) && (item.Value.ApplicableSubCommands.Contains(subName)))
                        {
                            filteredOptions.Add(item.Key, item.Value);
                        }
                    }
                    if (filteredOptions.Count > 0)
                    {
                        foreach (var (optionName, option) in filteredOptions)
                        {
                            Theme.WriteMark($"        {optionName}");
                            Theme.Write($" : {option.Description}\n");
                        }
                        Theme.WriteLine("");
                    }
                }
                Theme.WriteLine("");
            }

        }

    }

    /// <summary>
    /// For example, ["Build", "x"] looks up "build" and runs that command with ["x"]. An unmatched
    /// first word prints an error line and then the full help.
    /// </summary>
    public void Execute(string[] args)
    {
        if (args.Length == 0)
        {
            ShowHelp();
            return;
        }
        
        if (_commands.TryGetValue(args[0].ToLower(), out var command))
        {
            command.Execute(args.Skip(1).ToArray());
        }
        else
        {
            Console.WriteLine($"Unknown command: {args[0]}");
            ShowHelp();
        }
    }
}
