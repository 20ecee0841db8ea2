/*
 * Assembles a title header by glitching its child meshes into view. Start stores each child's
 * shared mesh and clears the filters. Fading then waits a second, runs Glitch(0), sets
 * TitleCamera.glitchMgt and UIManager.menuIndex, and runs Glitch(1). Setting the static
 * startGlitch to a nonzero index makes Update run Glitch with that index once; index 2 leaves the
 * children empty instead of restoring them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeaderScript : MonoBehaviour {

	public MeshFilter[] mfs;
	public Mesh[] ms;
	public Transform[] ts;
	public static int startGlitch;
	private bool wait;
	public Material glitch;
	public float glitchTimer = 2;

	// Use this for initialization
	void Start () {

		startGlitch = 0;
		glitchTimer = 2;
		mfs = GetComponentsInChildren<MeshFilter> ();
		ms = new Mesh[mfs.Length];
		ts = new Transform[mfs.Length];
		for (int i = 0; i < ts.Length; i++) {
			ms [i] = mfs [i].sharedMesh;
			ts [i] = mfs [i].transform;
			mfs [i].mesh = null;
		}

		StartCoroutine (Fading());

	}

	IEnumerator Fading () {
		
		wait = true;
		yield return new WaitForSeconds (1);

		Coroutine pass = StartCoroutine (Glitch (0));
		yield return pass;
		TitleCamera.glitchMgt = 2.5f;
		UIManager.menuIndex = -2;
		pass = StartCoroutine (Glitch (1));
		yield return pass;
		wait = false;
	}

	IEnumerator Glitch (int index) {
		TitleCamera.glitchMgt = 2;
		GetComponent<ParticleSystem> ().Emit (20);

		float c_max = 1;
		for (int i = 0; i < ts.Length; i++) {
			for (int u = 0; u < 3; u++) {
				if (index != 2) {
					glitch.color = Color.Lerp (Color.red, Color.blue, Random.Range (0.0f, c_max));
				} else {
					glitch.color = Color.Lerp (Color.blue, Color.cyan, Random.Range (0.0f, c_max));
				}

				// Narrows the random color range after each step, so later meshes tint nearer the
				// first color; after 10 steps c_max is 0.6.
				c_max-= 0.04f;
				mfs [i].mesh = ms [Random.Range (0, ms.Length)];
			ts [i].eulerAngles = new Vector3 (Random.Range (-30f, 30f), Random.Range (-30f, 30f), 0);
			yield return new WaitForSeconds (0.01f);
			}
			if (index != 2) {
				mfs [i].mesh = ms [i];
			} else {
				mfs [i].mesh = null;
			}
			yield return null;
		}
		glitch.color = Color.blue * 0.8f;
	}

	// Update is called once per frame
	void Update () {

		if (startGlitch != 0) {
			StartCoroutine (Glitch (startGlitch));
			startGlitch = 0;
		}
	}
}
