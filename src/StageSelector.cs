using UnityEngine;

public class StageSelector : MonoBehaviour
{
	void Start()
	{
		
	}

	// Update is called once per frame
	void Update ()
	{
		// Turns 360 degrees per second about the local up axis, scaled by timeScale.
		transform.Rotate(Vector3.up * 360f * Time.deltaTime);
	}
}
