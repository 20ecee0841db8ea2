/*
 * Replaces the mesh's UVs with each vertex's local x and z, projecting the texture straight down
 * in mesh units.
 */
using UnityEngine;

public class _02 : MonoBehaviour
{
	private void Start()
	{
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		Vector3[] vertices = mesh.vertices;
		Vector2[] uvs = new Vector2[vertices.Length];
		for (int i = 0; i < uvs.Length; i++)
		{
			uvs[i] = new Vector2(vertices[i].x, vertices[i].z);
		}
		mesh.uv = uvs;
	}

	private void Update()
	{
	}
}
