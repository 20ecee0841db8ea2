/*
 * One second after start, rewrites the mesh's UVs so each vertex maps to its own x and z, giving a
 * top-down planar projection.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;
using UnityEngine.UI;

public class MainScript : MonoBehaviour {

	void Start () {
		StartCoroutine (One());
	}

	IEnumerator One () {
		yield return new WaitForSeconds (1);

		Mesh mesh = gameObject.GetComponent<MeshFilter> ().mesh;
		Vector3[] vertices = mesh.vertices;
		Vector2[] uvs = new Vector2[vertices.Length];

		for (int i = 0; i < uvs.Length; i += 1) {
			uvs [i] = new Vector2 (vertices [i].x, vertices [i].z);
		}

		mesh.uv = uvs;
	}
}
