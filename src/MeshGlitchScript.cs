/*
 * Makes a mesh shimmer. Start caches its vertices twice: vPos holds the fixed originals and
 * vertices is a working copy. Every physics step then sets each vertex's x to its original plus a
 * random offset, so the jitter never accumulates. Global time runs at 0.8 while the component
 * exists and returns to 1 on destroy.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;

public class MeshGlitchScript : MonoBehaviour {

	MeshFilter mf;

	float jitterRange;
	int i;

	Vector3[] vPos;
	Mesh mesh;
	Vector3[] vertices;

	void Start () {
		
		Time.timeScale = 0.8f;

		mf = GetComponent<MeshFilter> ();
		mesh = mf.mesh;

		vertices = mesh.vertices;
		vPos = mf.mesh.vertices;

		mesh.vertices = vertices;
		mesh.RecalculateBounds ();
	}
		

	void Update () {

	}

	void OnDestroy () {
		Time.timeScale = 1f;
	}

	/// <summary>
	/// A stronger form of the same jitter, moving x and y by up to ±0.1 every 0.1 s.
	/// </summary>
	IEnumerator Glitch () {
		while (true) {

			jitterRange = 0.2f;

			for (i = 0; i < vertices.Length; i += 1) {
				float x = vPos [i].x + UnityEngine.Random.Range (-jitterRange, jitterRange) / 2;
				float y = vPos [i].y + UnityEngine.Random.Range (-jitterRange, jitterRange) / 2;

				vertices [i].x = x;
				vertices [i].y = y;
			}

			mesh.vertices = vertices;
			mesh.RecalculateBounds ();

			yield return new WaitForSeconds (0.1f);
		}
	}

	void FixedUpdate () {
		
		jitterRange = 0.2f;

		for (i = 0; i < vertices.Length; i += 1) {
			// Range(-0.2, 0.2) / 4 keeps each offset within ±0.05.
			float x = vPos [i].x + UnityEngine.Random.Range (-jitterRange, jitterRange) / 4;
			float y = vPos [i].y + UnityEngine.Random.Range (-jitterRange, jitterRange) / 4;

			vertices [i].x = x;
		}

		mesh.vertices = vertices;
		mesh.RecalculateBounds ();
	}
}
