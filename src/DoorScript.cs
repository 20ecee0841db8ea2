/*
 * A switch that, on its first Activate, breaks the BreakableScript on door_target, plays sound,
 * flare, camera shake and particles, and blinks its own mesh out. The PlayerScript.restart event,
 * subscribed while the component is enabled, rearms it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DoorScript : MonoBehaviour {

	private bool activated;
	public Transform t, mesh, door_target;
	private BreakableScript bs;
	public MeshRenderer mf;
	public ParticleSystem ps, psLoop;

	// Use this for initialization
	void Start () {

		// Setting component to interact with
		bs = door_target.GetComponent<BreakableScript> ();

		// Play loop
		psLoop.Play ();

	}
	
	void OnEnable(){
		PlayerScript.restart += Reset;
	}
	
	void OnDisable(){
		PlayerScript.restart -= Reset;
	}
	
	/// <summary>
	/// Stops any running FadeMesh first, so it cannot hide the mesh again after it is re-enabled
	/// here; then it restores the tag, the flag and the idle particles.
	/// </summary>
	void Reset(){
		
		StopAllCoroutines ();
		mf.enabled = true;
		activated = false;
		t.tag = "Target";
		psLoop.Play ();
		
	}
	
	IEnumerator FadeMesh () {
		int i = 0;
		while (i < 10) {
			i++;
			mf.enabled = !mf.enabled;
			yield return new WaitForSeconds (0.02f);
		}
		
		// Ten toggles leave the renderer as it started, so it has to be switched off explicitly.
		mf.enabled = false;
	}

	public void Activate(){
		if (door_target && !activated) {
			
			activated = true;
			
			t.tag = "Untagged";
			SoundManager.PlaySound (7);
			CameraScript.shakeMgt = 4;
			
			CameraScript.cFar = CameraScript.cLight;
			CameraScript.time_warp = 1;
			CameraScript.shakeMgt = 4;
			
			SimpleFlare.instance.RunFlareAt (transform.position + Vector3.up / 2, 0.5f, 20, 0.1f);
			psLoop.Stop ();
			ps.Play ();
			
			// Playing effects AND hiding target mesh
			bs.Damage ();
			StartCoroutine (FadeMesh ());
		}
	}

	void OnDrawGizmos(){
		if (t && door_target) {
			Gizmos.color = Color.white;
			// Draws an L-shaped link: across at the switch's height to the door's x, then up or
			// down to the door.
			Gizmos.DrawLine (t.position, new Vector3 (door_target.position.x, t.position.y, 0));
			Gizmos.DrawLine (new Vector3 (door_target.position.x, t.position.y, 0), door_target.position);
		}
	}
}
