/*
 * Its Start and Update bodies are empty, so the component does nothing at runtime.
 */
using UnityEngine;

public class MeshShakeScript : MonoBehaviour {

	void Start () {
		
	}

	void Update () {
		
	}
}
