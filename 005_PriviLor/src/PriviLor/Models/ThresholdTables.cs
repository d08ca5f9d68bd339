using System;
using System.Numerics;

namespace PriviLor.Models;

/// <summary>
/// The raw LedHost.ini values that the Hardware page's density and gamma sliders step through.
/// Defaults: dithresh 64 at index 7, gammapow 2.0 at index 11.
/// </summary>
public static class ThresholdTables
{
    public static readonly int[] DitherThresholdTable = { 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 255 };

    public static readonly float[] GammaThresholdTable = { 0.9f, 1.0f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f, 1.8f, 1.9f, 2.0f, 2.2f, 2.4f, 2.6f, 2.8f, 3.0f };

    /// <summary>
    /// Index of the table value nearest to the raw value.
    /// </summary>
    public static int NearestIndex<T>(T[] table, float value) where T : INumber<T>
    {
        int nearest = 0;
        for (int i = 1; i < table.Length; i++)
        {
            if (Math.Abs(float.CreateTruncating(table[i]) - value) < Math.Abs(float.CreateTruncating(table[nearest]) - value))
                nearest = i;
        }
        return nearest;
    }
}
