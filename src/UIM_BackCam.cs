using UnityEngine;

public class UIM_BackCam : MonoBehaviour
{
	public Transform[] messages;
	public static Transform[] m;

	private void Start()
	{
		// An empty array leaves the static m from an earlier instance in place.
		if (messages.Length != 0)
		{
			m = messages;
		}
	}
}
