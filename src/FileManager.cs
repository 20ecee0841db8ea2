/*
 * Eases this transform to view one entry of files at a time, advanced by Next or the A key. The
 * selection lives in the static current_file; with none selected, the transform glides back to its
 * start pose.
 */
using UnityEngine;

public class FileManager : MonoBehaviour {

	public Transform[] files;
	public static Transform current_file;
	private Transform t;
	private Vector3 start_pos;
	private int index;

	// Use this for initialization
	void Start () {

		t = transform;
		start_pos = t.position;

	}

	public void Next(){
		// With three files, successive calls select 0, 1 and 2; the fourth clears the selection
		// and rewinds, and the fifth selects 0 again.
		if (index < files.Length) {
			current_file = files [index];
			index++;
		} else {
			current_file = null;
			index = 0;
		}
	}

	// Update is called once per frame
	void Update () {

		if (Input.GetKeyDown (KeyCode.A)) {
			if (index < files.Length) {
				current_file = files [index];
				index++;
			} else {
				current_file = null;
				index = 0;
			}
		}

		if (current_file) {
			
			// Position
			Vector3 pos = current_file.position - current_file.forward * 2;
			t.position = Vector3.Slerp (t.position, pos, Time.deltaTime * 4);
			
			// Rotation
			Quaternion rotate = Quaternion.LookRotation (current_file.position - t.position);
			t.rotation = Quaternion.Lerp (t.rotation, rotate, Time.deltaTime * 8);

		} else {
			t.position = Vector3.Slerp (t.position, start_pos, Time.deltaTime * 5);
			t.rotation = Quaternion.Lerp (t.rotation, Quaternion.identity, Time.deltaTime * 5);
		}


	}



}
