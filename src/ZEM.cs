/*
 * Sets the camera's event mask to zero, so it sends mouse events to no layer.
 */
using UnityEngine;

public class ZEM : MonoBehaviour
{
	private void Start()
	{
		GetComponent<Camera>().eventMask = 0;
	}
}
