using UnityEngine;

public class UIM_BackCam : MonoBehaviour
{
	public Transform[] messages;
	public static Transform[] sharedMessages;

	private void Start()
	{
		// An empty array leaves the static sharedMessages from an earlier instance in place.
		if (messages.Length != 0)
		{
			sharedMessages = messages;
		}
	}
}
