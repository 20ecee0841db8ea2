/*
 * Spins the child X with a torque and blinks the child renderer 40 times. The waits shrink from
 * 0.059 s to 0.02 s, and the on flag stops a second call from starting another blink.
 */
using UnityEngine;
using System.Collections;

public class ComboManager : MonoBehaviour {
	Transform t;
	Transform x_t;
	Transform[] points_t;
	MeshRenderer rend;
	int index;
	bool on;
	
	void Start(){
		t = transform;
		x_t = t.Find("X");
		rend = GetComponentInChildren<MeshRenderer>();
		rend.enabled = false;
	}

	IEnumerator Rotate(){
		x_t.GetComponent<Rigidbody>().AddTorque(new Vector3(0,500,0));
		index = 0;
		if (!on){
			on = true;
			rend.enabled = true;
			while(index < 40){
				rend.enabled = !rend.enabled;
				index++;
				yield return new WaitForSeconds(0.06f - index / 1000.0f);
			}
			on = false;
			rend.enabled = false;
		} else {
			yield return null;
		}
	}
}
