/*
 * Tints each vertex from half gray at y 0 to a sixth gray at y 1; Lerp clamps, so y below 0 or
 * above 1 stays at the ends.
 */
using UnityEngine;

public class VertexColor : MonoBehaviour
{
	private void Start()
	{
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		Vector3[] vertices = mesh.vertices;
		Color[] colors = new Color[vertices.Length];
		for (int i = 0; i < vertices.Length; i++)
		{
			colors[i] = Color.Lerp(Color.gray / 2f, Color.gray / 6f, vertices[i].y);
		}
		mesh.colors = colors;
	}
}
