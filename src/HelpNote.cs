using UnityEngine;

/// <summary>
/// Exposes the note's RectTransform statically; the last instance started wins.
/// </summary>
public class HelpNote : MonoBehaviour {

	public static RectTransform t;

	// Use this for initialization
	void Start () {
		t = GetComponent<RectTransform> ();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
