/*
 * Drives a boss that keeps turning toward a target while a coroutine jolts its rotation at random
 * intervals and sets the camera shake strength. Update smooths both rotation and position every
 * frame.
 */
using UnityEngine;
using System.Collections;

public class BossScript : MonoBehaviour {
    Transform t;
    public Transform target;

    Quaternion new_rot;
    Vector3 new_pos;

	void Start () {
        t = transform;
        // new_pos is read only here, so the Lerp in Update keeps pulling the boss back to its
        // starting point.
        new_pos = t.position;
        StartCoroutine(Pos());
	}

    IEnumerator Pos(){
		while(true){
            CameraScript.shakeMgt = Random.Range(0.1f, 2.0f);
			// The integer Range calls exclude the max, so the x and y jolts fall between -5 and 4
			// degrees.
			t.eulerAngles += new Vector3(Random.Range(-5, 5), Random.Range(-5, 5), Random.Range(-45.0f, 45.0f));
			yield return new WaitForSeconds(Random.Range(0.1f, 1.0f));
		}
	}
	
	void Update () {
        new_rot = Quaternion.LookRotation(target.position - t.position);
        t.rotation = Quaternion.Lerp(t.rotation, new_rot, Time.deltaTime * 5.0f);
        t.position = Vector3.Lerp(t.position, new_pos, Time.deltaTime * 10.0f);
	}
}
