using UnityEngine;

public class DebrisManager : MonoBehaviour {
	public Transform[] debris;
	public static Transform[] sharedDebris;

	/// <summary>
	/// sharedDebris is the same array as debris. Pieces are unparented to move freely.
	/// </summary>
	void Start () {
		sharedDebris = new Transform[debris.Length];
		sharedDebris = debris;

		foreach (Transform t in debris){
            t.parent = null;
		}
	}
}
