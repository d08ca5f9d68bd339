/*
 * Compares two dot-separated numeric version strings part by part and reports whether the first is
 * strictly newer.
 */
namespace ALNERIX;

internal class Utils
{
  public static bool IsLaterVersion(string version1, string version2)
    {
        if (string.IsNullOrEmpty(version1) || string.IsNullOrEmpty(version2))
        {
            throw new ArgumentException("Version strings cannot be null or empty.");
        }

        var parts1 = version1.Split('.');
        var parts2 = version2.Split('.');

        for (int i = 0; i < Math.Max(parts1.Length, parts2.Length); i++)
        {
            // Missing trailing parts count as 0, so "1.2" and "1.2.0" compare equal, while a
            // non-numeric part makes int.Parse throw.
            int num1 = i < parts1.Length ? int.Parse(parts1[i]) : 0;
            int num2 = i < parts2.Length ? int.Parse(parts2[i]) : 0;

            if (num1 > num2)
            {
                return true;
            }

            if (num1 < num2)
            {
                return false;
            }
        }

        // Equal versions return false.
        return false;
    }
}
