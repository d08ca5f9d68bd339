using System;
using Splat;

namespace PriviLor.Models;

public static class DIUtils
{
    /// <summary>
    /// Returns the registered service of type T, throws when none is registered.
    /// </summary>
    public static T GetRequiredService<T>()
    {
        return Locator.Current.GetService<T>() ?? throw new InvalidOperationException($"{typeof(T).Name} is not registered");
    }
}
