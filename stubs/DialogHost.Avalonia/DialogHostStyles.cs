// Stand-in for the DialogHost.Avalonia package (not served here): only DialogHostStyles, the one member PriviLor uses.
using Avalonia.Styling;

namespace DialogHostAvalonia
{
    public class DialogHostStyles : Styles
    {
    }
}
