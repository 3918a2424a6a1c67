/*
 * Exposes a camera position as integer X and Y getters.
 */
namespace Lutas
{
    public interface ICamera2D
    {
        int GetX();
        int GetY();
    }
}
