/*
 * Declares an internal class with no members, state or behavior.
 */
namespace PriviLor.Models.Controllers
{
    internal class LedHostIniController
    {
    }
}
