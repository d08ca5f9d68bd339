// Stand-in for the NuGet package securifybv.ShellLink (not served here): writes a Windows shell link (.lnk, MS-SHLLINK)
// with a relative path to the target, its working folder, arguments and icon. PackageService calls it on Windows only.
using System.Text;

namespace ShellLink
{
    public class Shortcut
    {
        private string _target = "", _arguments = "", _workingDirectory = "", _iconLocation = "";
        private int _iconIndex;

        public static Shortcut CreateShortcut(string target, string arguments, string workingDirectory, string iconLocation, int iconIndex)
        {
            return new Shortcut { _target = target, _arguments = arguments ?? "", _workingDirectory = workingDirectory ?? "", _iconLocation = iconLocation ?? "", _iconIndex = iconIndex };
        }

        public void WriteToFile(string path)
        {
            using var writer = new BinaryWriter(File.Create(path), Encoding.Unicode);
            writer.Write(0x4C);                                                   // HeaderSize
            writer.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
            writer.Write(0x08 | 0x10 | 0x20 | 0x40 | 0x80);                       // relative path, working dir, arguments, icon, unicode
            writer.Write(0x20);                                                   // FILE_ATTRIBUTE_ARCHIVE
            writer.Write(new byte[24]);                                           // creation, access and write times
            writer.Write(0);                                                      // FileSize
            writer.Write(_iconIndex);
            writer.Write(1);                                                      // SW_SHOWNORMAL
            writer.Write(new byte[12]);                                           // HotKey and reserved
            string relativePath = Path.GetRelativePath(Path.GetDirectoryName(Path.GetFullPath(path))!, _target);
            foreach (string text in new[] { relativePath, _workingDirectory, _arguments, _iconLocation })
            {
                writer.Write((ushort)text.Length);
                writer.Write(Encoding.Unicode.GetBytes(text));
            }
            writer.Write(0);                                                      // terminal block
        }
    }
}
