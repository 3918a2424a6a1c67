/*
 * Provides an ICamera2D whose position is fixed at the origin (0, 0).
 */
namespace Lutas
{
	public class StaticCamera : ICamera2D
	{
		public int GetX () { return 0; }
		public int GetY () { return 0; }
	}
}
