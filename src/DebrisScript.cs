/*
 * Debris burst: Boom plays every particle system and plays the sound at a random pitch. For each
 * rigidbody it reactivates and resets the matching piece, gives it a random tilt, scatters it up
 * to 6 units per axis from this object and pushes it with a random 2D force. The t and p arrays
 * are indexed up to rb.Length.
 */
using UnityEngine;
using System.Collections;

public class DebrisScript : MonoBehaviour {
	public Transform[] t;
	public Piece[] p;
    public Rigidbody2D[] rb; 
    public ParticleSystem[] particles;
    public Transform target;
    public AudioSource a;

	void Awake () {
	}

	public void Boom () {
		for(int i = 0; i < particles.Length; i++){
			particles[i].Play();
		}

        a.pitch = Random.Range(0.5f, 1.25f);
        a.Play();

        for (int i = 0; i < rb.Length; i++) {
            t[i].gameObject.SetActive(true);
            p[i].Repeat();
            t[i].localEulerAngles = new Vector3(Random.Range(-90, 90), Random.Range(-90, 90), Random.Range(-90, 90));
			t[i].position = transform.position + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f))*6;
			rb[i].AddForce(new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f))*500);
        }
    }

	IEnumerator Cam () {
		yield return new WaitForSeconds(0.1f);
        if (Time.timeScale == 1) Time.timeScale = 0.25f;
    }
}
