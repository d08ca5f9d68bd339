/*
 * Lists the two dithering modes, error diffusion and ordered, that a caller can choose between.
 */
namespace PriviLor.Models;

public enum DitherModeNames
{
    Error_Diffusion,
    Ordered
}
