/*
 * Exposes a palette as an array of integer colors.
 */
namespace BrisaVo.App.Visualization
{
    public interface IColorPalette
    {
        int[] Colors { get; }
    }
}
