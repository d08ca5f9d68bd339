using System.Windows.Input;

namespace PriviLor.Models;

/// <summary>
/// A side menu button: its label, the command it runs and the page it names.
/// </summary>
public class ButtonModel
{
    public string Name { get; set; } = "";
    public ICommand? Command { get; set; }
    public string Param { get; set; } = "";
}
