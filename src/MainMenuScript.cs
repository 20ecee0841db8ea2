/*
 * Runs a horizontal menu. The H axis steps through sub_menus and slides the camera's root
 * transform to the chosen entry. The V axis and the Action button are passed to the current target
 * by SendMessage as "Next" and "Accept". Each animation coroutine raises the static wait flag and
 * clears it when it finishes, and Update reads input only while wait is clear. Every move retypes
 * a centred status label.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;
using UnityEngine.SceneManagement;

public class MainMenuScript : MonoBehaviour {

	Transform t, rt, target;

	public GameObject levelsRoot;
	public LevelScript[] levels;

	float h, v, timer, delay;
	int index, oldIndex;

	public Transform[] hItems;
	Transform[] vItems;

	int max;

	public Text label;
	RectTransform label_rt;
	Vector2 labelPos;

	bool sub_menu_ON;

	public Transform[] sub_menus;

	public static bool wait;


	void Start () {
		Time.timeScale = 1;
		CameraScript.shakeMgt = 0;
		t = transform;
		rt = t.root; 

		if (levelsRoot) {
			levels = levelsRoot.GetComponentsInChildren<LevelScript> ();
		}

		// Index and max are both still 0 at this point, so Next clamps 1 back to 0 and takes its
		// early return.
		Next (true);

		// The menu opens on sub-menu 1, so index names it too and left and right step from there.
		index = 1;
		target = sub_menus [1];

		label_rt = label.rectTransform;
		max = sub_menus.Length - 1;

		Vector2 center = new Vector2 (Screen.width / 2, Screen.height / 2);
		StartCoroutine (UpdateLabelText ("Hello World"));
		UpdateLabelPos (center);

		StartCoroutine (Intro ());
	}

	/// <summary>
	/// Zooms from 0.5 to 1.5 in steps of 0.25 every 0.25 s, which is four steps or about one
	/// second, with input blocked the whole time.
	/// </summary>
	IEnumerator Intro () {
		wait = true;

		GetComponent<Camera>().orthographicSize = 0.5f;

		while (GetComponent<Camera>().orthographicSize < 1.5f) {
			GetComponent<Camera>().orthographicSize += 0.25f;
			yield return new WaitForSeconds (0.25f);
		}

		wait = false;
	}

	public IEnumerator Sub_Menu () {
		wait = true;

		sub_menu_ON = !sub_menu_ON;

		StartCoroutine (UpdateLabelText ("Loading"));

		// Only the viewport's left edge moves, at 5 per second. MoveTowards lands exactly on the
		// goal, so the != test is what ends the loop.
		float rect_x = sub_menu_ON ? 0.2f : 0;

		while (GetComponent<Camera>().rect.x != rect_x) {
			Rect new_rect = new Rect (Mathf.MoveTowards (GetComponent<Camera>().rect.x, rect_x, Time.deltaTime * 5), 0, 1, 1);
			GetComponent<Camera>().rect = new_rect;
			yield return null;
		}

		wait = false;
	}

	/// <summary>
	/// Types the text one character per physics step and turns each '.' into a line break, so "A.B"
	/// ends as A and B on two lines; an empty string leaves the label blank.
	/// </summary>
	public IEnumerator UpdateLabelText (string text) {
		label.text = string.Empty;

		var i = 0;
		var length = text.Length;

		while (i < length) {
			if (text [i].ToString () == ".") {
				label.text += "\n";
			} else {
				label.text += text [i];
			}
			i += 1;
			yield return new WaitForFixedUpdate ();
		}
	}

	public void UpdateLabelPos (Vector2 pos) {
		label_rt.position = pos;
	}

	/// <summary>
	/// Coroutines stopped here never reach their wait = false, so wait keeps whatever value it had.
	/// </summary>
	public void Stop () {
		StopAllCoroutines ();
	}

	/// <summary>
	/// With max 3 and index 3, Next(true) clamps 4 back to 3 and returns with nothing changed. A
	/// real move first stops every running coroutine, which abandons any slide still in progress.
	/// </summary>
	void Next (bool up) {
		oldIndex = index;
		index += up ? 1 : -1;
		index = Mathf.Clamp (index, 0, max);

		if (index == oldIndex) {
			return;
		}

		StopAllCoroutines ();

		float shade = UnityEngine.Random.Range (0.05f, 0.1f);
		GetComponent<Camera>().backgroundColor = new Color (shade, shade, shade);

		if (oldIndex == 2) {
			sub_menus [oldIndex].SendMessage ("Exit");
		}

		target = sub_menus [index];

		StartCoroutine (PositionUpdate ());

		Vector2 center = new Vector2 (Screen.width / 2, Screen.height / 2);
		StartCoroutine (UpdateLabelText ("loading"));
		UpdateLabelPos (center);
	}

	/// <summary>
	/// Speed starts at 25 and eases toward 5, so the slide starts fast and settles slowly. The new
	/// entry receives "Enter" only after the root has arrived.
	/// </summary>
	IEnumerator PositionUpdate () {
		wait = true;

		float speed = 25;

		Vector3 pos = new Vector3 (target.position.x, 0, 0);

		while (rt.position != pos) {
			speed = Mathf.Lerp (speed, 5, Time.deltaTime * 5);

			rt.position = Vector3.MoveTowards (rt.position, pos, Time.deltaTime * speed);
			yield return null;
		}

		wait = false;

		sub_menus [index].SendMessage ("Enter");
	}

	/// <summary>
	/// Also points later Action presses at newTarget, then after one second shrinks the camera to
	/// size 0 at 5 units per second.
	/// </summary>
	public IEnumerator Fade (Transform newTarget) {
		wait = true;

		target = newTarget;

		Vector2 center = new Vector2 (Screen.width / 2, Screen.height / 2);
		StartCoroutine (UpdateLabelText ("loading"));
		UpdateLabelPos (center);

		yield return new WaitForSeconds (1);

		Vector3 pos = target.position;

		while (GetComponent<Camera>().orthographicSize != 0) {
			GetComponent<Camera>().orthographicSize = Mathf.MoveTowards (GetComponent<Camera>().orthographicSize, 0, Time.deltaTime * 5);
			yield return null;
		}
		wait = false;

	}

	void Update () {

		if (!wait) {
			if (Input.GetButtonDown ("Escape")) {
				Application.Quit ();
			}

			if (Input.GetButtonDown ("Action")) {
				
				float shade = UnityEngine.Random.Range (0.05f, 0.1f);
				GetComponent<Camera> ().backgroundColor = new Color (shade, shade, shade);
				target.SendMessage ("Accept");

			}

			h = Mathf.RoundToInt (Input.GetAxis ("H"));
			v = Mathf.RoundToInt (Input.GetAxis ("V"));

			if (v != 0 && h == 0) {
				// Auto-repeat: timer drains at 5 per unscaled second, and each firing reloads it
				// from delay, which drops by 0.1 per repeat. Starting from delay 1, the gaps run
				// 0.2 s, 0.18 s, 0.16 s and so on.
				if (timer > 0) {
					timer -= Time.unscaledDeltaTime * 5;
				} else {
					timer = delay;
					// Vertical repeats stop speeding up once delay is no longer above 0.5;
					// horizontal ones, below, go down to 0.2.
					if (delay > 0.5f) {
						delay -= 0.1f;
					}
					target.SendMessage ("Next", (v == 1));
				}

			} else if (v == 0 && h != 0) {
				if (timer > 0) {
					timer -= Time.unscaledDeltaTime * 5;
				} else {
					timer = delay;
					if (delay > 0.2f) {
						delay -= 0.1f;
					}
					Next (h == 1);
				}
			} else {
				// Diagonal input or no input resets both values, so the next press fires at once.
				timer = 0;
				delay = 1;
			}
		}

		// This runs even while wait is set: shakeMgt drops by 0.1 per second and is then pinned at
		// 0.01.
		if (CameraScript.shakeMgt > 0.01f) {
			CameraScript.shakeMgt -= Time.deltaTime / 10;
		} else {
			CameraScript.shakeMgt = 0.01f;
		}
	}
}
