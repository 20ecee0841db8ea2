/*
 * Shows one level folder in a title menu. ChangeState applies a LevelInfo, placing the lock,
 * setting the closed mesh and hiding the icons. Once the folder is selected and within one unit in
 * x of Mobile_TitleCamera's tBox, Update spins an unlocked folder and starts ShowStuff once;
 * ShowStuff opens it and reveals the target and keys icons for goals reached. Each ChangeState
 * clears stuffShowed, so a new selection replays the reveal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FolderScript : MonoBehaviour {
    
	private bool selected, stuffShowed;
	private Transform tCam;
	public Transform t, tFolder, tLock, tTarget, tKeys;
	public GameObject target, keys;
	public MeshFilter mf;
	public Mesh mFolderClosed, mFolderOpened;
	private Vector3 hidePos = new Vector3(0,0,-10), lockPos = new Vector3(0,0,-0.1f), targetPos = new Vector3(-0.35f,0,-0.5f), keysPos = new Vector3(0.35f,0,-0.5f);
	private LevelInfo myInfo;

	// Use this for initialization
	void Start () {
		
		tCam = Mobile_TitleCamera.instance.tBox;
		
	}
	
	/// <summary>
	/// Locked folders show the lock and closed mesh; selected unlocked ones keep their current
	/// mesh; others close. isSelected marks selection.
	/// </summary>
	public void ChangeState(LevelInfo info, bool isSelected){
		
		stuffShowed = false;
		myInfo = info;
		if (info.locked) {
			mf.mesh = mFolderClosed;
			tLock.localPosition = lockPos;
			target.SetActive (false);
			keys.SetActive (false);
			tFolder.rotation = Quaternion.identity;
		} else if (isSelected) {
			tLock.localPosition = hidePos;
			target.SetActive (false);
			keys.SetActive (false);
			tFolder.rotation = Quaternion.identity;
		} else {
			mf.mesh = mFolderClosed;
			tLock.localPosition = hidePos;
			target.SetActive (false);
			keys.SetActive (false);
			tFolder.rotation = Quaternion.identity;
		}
		
		if (isSelected) {
			selected = true;
		} else {
			// Stops a pending ShowStuff so a deselected folder cannot reveal its icons afterwards,
			// then drops the folder back to z 0.
			StopAllCoroutines ();
			selected = false;
			t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, 0);
			tLock.eulerAngles = Vector3.zero;
		}
		
	}

	void Update () {

		if (selected) {
			if (Mathf.Abs (tCam.position.x - t.position.x) < 1) {

				// Doing logic
				if (!myInfo.locked) {
					
					tFolder.Rotate (Vector3.up * Time.deltaTime * 180);
					
				}
				
				if (!stuffShowed && !myInfo.locked) {
					stuffShowed = true;
					StartCoroutine (ShowStuff ());
				}
			}
		}	
	}
	
	IEnumerator ShowStuff () {
		
		SoundManager.PlaySound (2);
		mf.mesh = mFolderOpened;
		
		yield return new WaitForSeconds (0.1f);
		// Each reveal waits another 0.1 s, which staggers the sounds and icons.
		if (myInfo.targetTimeReached) {
			
			yield return new WaitForSeconds (0.1f);
			target.SetActive (true);
			SoundManager.PlaySound (8);
		}
		if (myInfo.allKeysCollected) {
			
			yield return new WaitForSeconds (0.1f);
			keys.SetActive (true);
			SoundManager.PlaySound (8);
		}
	}
}
