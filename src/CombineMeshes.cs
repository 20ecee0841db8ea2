/*
 * Merges the meshes of every child MeshFilter into one world-space mesh on this object and
 * deactivates the source objects.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class CombineMeshes : MonoBehaviour {
	void Start () {
		MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
		CombineInstance[] combine = new CombineInstance[meshFilters.Length];

		for(int i = 0; i < meshFilters.Length; i++){
			Debug.Log(meshFilters[i].gameObject.name);
			combine[i].mesh = meshFilters[i].sharedMesh;
			combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
			// GetComponentsInChildren also returns this object's own MeshFilter, so this object is
			// switched off here and switched back on at the end.
			meshFilters[i].gameObject.active = false;
		}

		transform.GetComponent<MeshFilter>().mesh = new Mesh();
		transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
		transform.gameObject.active = true;
	}
}
