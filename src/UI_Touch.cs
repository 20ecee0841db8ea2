using UnityEngine;

/// <summary>
/// Checks the Fire1 button once per frame.
/// </summary>
public class UI_Touch : MonoBehaviour 
{
	private RaycastHit hit;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetButtonDown("Fire1")){ }
	}
}
