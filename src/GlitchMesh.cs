/*
 * Repeatedly flashes this renderer as a glitch. After a one-second delay, each cycle shows the
 * renderer, sets CameraScript.shakeMgt and jitters the texture scale and offset of mat at short
 * random intervals. It then blinks the renderer ten times over half a second and hides it for 0.1
 * to 5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GlitchMesh : MonoBehaviour {

	public Material mat;
	private float timer;
	private Transform t, target;
	private MeshRenderer mr;

	// Use this for initialization
	void Start () {
		t = transform;
		mr = GetComponent<MeshRenderer> ();
		StartCoroutine (Glitch ());
	}

	IEnumerator Glitch () {

		yield return new WaitForSeconds (1);

		target = t;
		while (true) {

			int r = Random.Range (0, 2);
			mr.enabled = true;
			CameraScript.shakeMgt = 2;

			t.position = target.position;

			for (int i = 0; i < 10; i++) {
				float scale = Random.Range (0.1f, 2);
				// mat is a Material asset field, so this change shows on every renderer using it.
				mat.mainTextureScale = new Vector2 (scale, scale);
				mat.mainTextureOffset = new Vector2 (Random.Range(-scale, scale) / 2, 0);
				timer = Random.Range (0.5f, 2.5f);
				yield return new WaitForSeconds (Random.Range (0.05f, 0.1f));
				i++;
			}
			for (int i = 0; i < 10; i++) {
				mr.enabled = !mr.enabled;
				yield return new WaitForSeconds (0.05f);
			}

			mr.enabled = false;
			yield return new WaitForSeconds (Random.Range (0.1f, 5.0f));

		}

	}
}
