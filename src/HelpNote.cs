using UnityEngine;

/// <summary>
/// Exposes the note's RectTransform statically; the last instance started wins.
/// </summary>
public class HelpNote : MonoBehaviour {

	public static RectTransform noteTransform;

	// Use this for initialization
	void Start () {
		noteTransform = GetComponent<RectTransform> ();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
