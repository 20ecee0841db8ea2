/*
 * End trigger. The first collider to enter is frozen at this object's position, and a coroutine
 * runs the finale. The finale plays audio that starts at a near-still pitch, particles, a glitch
 * from j and camera shake that grows for eight seconds. It then stops everything, waits two
 * seconds and dashes the camera's player upward.
 */
using UnityEngine;
using System.Collections;

public class TheEnd : MonoBehaviour
{
	private bool ending;
	public ParticleSystem ps;
	public AudioSource a;
	public Judge j;

	private void Start()
	{
		a.volume = MusicBox.musicVolume;
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		// ending makes every later entry do nothing.
		if (!ending)
		{
			ending = true;
			other.attachedRigidbody.isKinematic = true;
			other.transform.root.position = transform.position;
			StartCoroutine(Ending(other));
		}
	}

	private IEnumerator Ending(Collider2D other)
	{
		a.pitch = 0.01f;
		a.time = 0.02f;
		a.Play();
		ps.Play();
		SoundManager.PlaySound(4);
		CameraScript.cFar = Color.yellow;
		CameraScript.shakeMgt = 6f;
		Coroutine judge = StartCoroutine(j.Glitch());
		yield return new WaitForSeconds(0.1f);
		float timer = 0f;
		while (timer < 8f)
		{
			// Pitch eases toward 1 by a tiny fraction each frame, so after eight seconds it is
			// only near 0.56.
			a.pitch = Mathf.Lerp(a.pitch, 1f, Time.deltaTime * 0.1f);
			timer += Time.deltaTime;
			// Shake equals the elapsed seconds, growing from 0 to 8.
			CameraScript.shakeMgt = timer;
			yield return null;
		}
		StopCoroutine(judge);
		j.StopGlitch();
		CameraScript.shakeMgt = 8f;
		CameraScript.cFar = Color.yellow;
		SoundManager.PlaySound(4);
		a.Stop();
		ps.Stop();
		yield return new WaitForSeconds(2f);
		CameraScript.player.GetComponent<PlayerScript>().DashFromDash(Vector2.up);
		CameraScript.shakeMgt = 8f;
		CameraScript.cFar = Color.yellow;
		SoundManager.PlaySound(4);
	}
}
