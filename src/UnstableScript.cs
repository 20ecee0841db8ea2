/*
 * Breakable block. React or AutoDestroy start Blink, which swaps in a blink material and toggles
 * the renderer six times. It then shakes the camera, moves the shared debris here to burst, and
 * deactivates this object.
 */
using System.Collections;
using UnityEngine;

public class UnstableScript : MonoBehaviour
{
	private Transform pieces;
	private bool once;
	public Renderer rend;

	public void React()
	{
		// once is set inside the coroutines, so calls after the first do not restart Blink.
		if (!once)
		{
			StartCoroutine(Blink());
		}
	}

	private IEnumerator AutoDestroy()
	{
		once = true;
		yield return new WaitForSeconds(0.1f);
		StartCoroutine(Blink());
	}

	private IEnumerator Blink()
	{
		once = true;
		if (!pieces)
		{
			// pieces is fetched from DebrisManager.sharedDebris[1] on first use only.
			pieces = DebrisManager.sharedDebris[1];
		}
		yield return new WaitForSeconds(0.1f);
		int i = 0;
		GetComponent<Renderer>().material = Resources.Load("Blink") as Material;
		while (i < 6)
		{
			// An even number of toggles leaves the renderer as it started.
			GetComponent<Renderer>().enabled = !GetComponent<Renderer>().enabled;
			i++;
			yield return new WaitForSeconds(0.01f);
		}
		CameraScript.shakeMgt = Random.Range(1.75f, 2.5f);
		pieces.position = transform.position;
		pieces.SendMessage("Boom", false);
		gameObject.SetActive(false);
	}
}
