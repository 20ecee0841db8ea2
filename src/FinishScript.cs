using UnityEngine;

/// <summary>
/// Empty trigger handler; the finished flag is never set here.
/// </summary>
public class FinishScript : MonoBehaviour {

	public static bool finished;

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {

	}

	void OnTriggerEnter2D(Collider2D c){
	}
}
