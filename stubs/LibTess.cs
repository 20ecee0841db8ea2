// Stand-in of an outside piece (see README.md): the vertex type of the LibTessDotNet tessellator,
// which the game's copy of its other types uses.
namespace LibTessDotNet
{
	public struct Vec3
	{
		public float X, Y, Z;
	}
}
