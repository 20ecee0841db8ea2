/*
 * Tessellator inputs and options: a callback that builds data for a combined vertex from weighted
 * sources, contour orientation, vertices carrying user data, output element kinds and winding
 * rules.
 */
namespace LibTessDotNet
{
	public delegate object CombineCallback(Vec3 position, object[] data, float[] weights);

	public enum ContourOrientation
	{
		Original,
		Clockwise,
		CounterClockwise
	}

	public struct ContourVertex
	{
		public Vec3 Position;
		public object Data;
	}

	public enum ElementType
	{
		Polygons,
		ConnectedPolygons,
		BoundaryContours
	}

	public enum WindingRule
	{
		EvenOdd,
		NonZero,
		Positive,
		Negative,
		AbsGeqTwo
	}
}
