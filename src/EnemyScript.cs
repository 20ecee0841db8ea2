/*
 * Drives a 2D-physics enemy in Ground or Air mode. A coroutine pushes it toward the player at
 * random intervals, collisions knock it back, and Shock stuns it until a timer restores movement.
 * While the shared shocked flag is set, both the AI loop and the collision reactions do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyScript : MonoBehaviour {

	/// <summary>
	/// Layer mask for layers 13 and 0 (1 &lt;&lt; 13 | 1 = 8193), used by the ground checks.
	/// </summary>
	private int g_mask = 1 << 13 | 1;
	private Vector3 start_pos;
	private Transform t, mesh;
	private Rigidbody2D rb;
	private bool shocked;
	public EnemyMode mode;
	private Vector3[] v_pos;
	private Vector3 vel_dir;
	public Transform target;

	// Use this for initialization
	void Start () {

		t = transform;
		mesh = t.Find ("Mesh");
		t.position = new Vector3 (t.position.x, t.position.y, Random.Range(5, -5));
		rb = GetComponent<Rigidbody2D> ();
		start_pos = t.position;
		shocked = false;
		// Ground enemies fall and hop with gravity 4; Air enemies float with none.
		if (mode == EnemyMode.Ground) {
			rb.gravityScale = 4;
		}
		if (mode == EnemyMode.Air) {
			rb.gravityScale = 0;
		}
		StartCoroutine (Simple_AI ());
	}

	void Update(){
		mesh.localRotation = Quaternion.LookRotation (target.position - t.position);
	}
	
	public void Punch(){
		
		rb.velocity = Vector2.zero;
		rb.AddForce (Vector2.up * 1000);
		rb.AddForce (new Vector2 (Random.Range (-1.0f, 1.0f), 0) * 500);
		rb.AddTorque (100);
		
	}

	IEnumerator Simple_AI () {
		
		// Short delay before reading CameraScript.playerObject, presumably so it exists by then.
		yield return new WaitForSeconds (0.1f);
		
		target = CameraScript.playerObject.transform;
		
		while (true) {
			
			if (!shocked) {
				
				// Only hops when a 1.25-unit downward raycast hits ground, so an airborne ground
				// enemy skips this tick.
				if ((mode == EnemyMode.Ground) && (Physics2D.Raycast (t.position, -Vector2.up, 1.25f, g_mask))) {
					Vector2 dir = (target.position - t.position).normalized;
					rb.AddForce (Vector2.up * 1000);
					// Integer Random.Range excludes its upper bound, so the push is 500 to 999.
					rb.AddForce (dir * Random.Range (500, 1000));
				}
				if (mode == EnemyMode.Air) {
					Vector2 dir = (target.position - t.position).normalized;
					rb.AddForce (dir * Random.Range (500, 1000));
				}
				
			}
			
			yield return new WaitForSeconds (Random.Range (0.25f, 2.5f));
		}
	}

	void OnCollisionEnter2D (Collision2D c) {
		
		if (!shocked) {
			mesh.localEulerAngles = new Vector3 (Random.Range (0, 180), Random.Range (0, 180), Random.Range (0, 180));
			
			if (mode == EnemyMode.Ground){
				// Ground enemies bounce off along the contact normal only while they are not
				// standing on ground.
				if (!Physics2D.Raycast (t.position, -Vector2.up, 1.25f, g_mask)) {
					rb.AddForce (c.contacts [0].normal * 500);
				}
			}
			if (mode == EnemyMode.Air){
				rb.AddForce (c.contacts [0].normal * 500);
			}
			rb.AddTorque (Random.Range (-100, 100));
		}
		
	}
	
	void Shock(){
		
		if (!shocked) {
			
			shocked = true;
			GetComponent<MeshRenderer> ().material = Resources.Load ("Blink") as Material;
			
			if (mode == EnemyMode.Ground) {
				t.rotation = Quaternion.identity;
				rb.velocity = new Vector2 (0, Random.Range (5, 25));
			}
			
			if (mode == EnemyMode.Air) {
				t.rotation = Quaternion.identity;
				rb.angularVelocity = 0;
				rb.velocity = Vector2.zero;
				Vector2 dir = (t.position - target.position).normalized;
				// The push away scales as 500 − 500/(1+d): at distance 0 it is 0, at 1 it is 250,
				// at 4 it is 400, and it nears 500 far away.
				rb.AddForce (dir * (500 - (500 / (1 + Vector2.Distance (t.position, target.position)))));
				rb.gravityScale = 4;
			}
			
			StartCoroutine (Shock_Timer());
		}
	}
	
	IEnumerator Shock_Timer () {
		
		float timer = 0;
		// Waits 1 to 1.25 seconds of scaled time, then kicks the enemy up and restores its mode's
		// gravity; the Blink material and the shocked flag clear 0.5 s later.
		float limit = Random.Range (1f, 1.25f);
		while (timer < limit) {
			timer += Time.deltaTime;
			yield return null;
		}
		
		rb.AddForce (Vector2.up * (Random.Range (750, 500)));
		rb.AddTorque (Random.Range (-360, 360));
		
		if (mode == EnemyMode.Air) {
			rb.gravityScale = 0;
		}
		if (mode == EnemyMode.Ground) {
			rb.gravityScale = 4;
		}
		
		yield return new WaitForSeconds (0.5f);
		GetComponent<MeshRenderer> ().material = Resources.Load ("White") as Material;
		shocked = false;
		
	}
	
	void Damage(){
		CameraScript.shakeMgt = 2;
		gameObject.SetActive (false);
	}
	
	public enum EnemyMode{Ground, Air}

}
