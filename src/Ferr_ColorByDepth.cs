/*
 * Caches its own transform and MeshRenderer when the scene starts.
 */
using UnityEngine;

public class Ferr_ColorByDepth : MonoBehaviour {

	Transform t;
	MeshRenderer terrain;
	public CameraScript cs;

	// Use this for initialization
	void Start () {

		t = transform;
		terrain = t.GetComponent<MeshRenderer> ();

	}
}
