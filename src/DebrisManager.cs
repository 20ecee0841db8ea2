using UnityEngine;

public class DebrisManager : MonoBehaviour {
	public Transform[] debris;
	public static Transform[] d;

	/// <summary>
	/// d is the same array as debris. Pieces are unparented to move freely.
	/// </summary>
	void Start () {
		d = new Transform[debris.Length];
		d = debris;

		foreach (Transform t in debris){
            t.parent = null;
		}
	}
}
