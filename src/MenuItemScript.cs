using UnityEngine;

public class MenuItemScript : MonoBehaviour {

	bool selected;
	CanvasGroup cg;

	/// <summary>
	/// Unselected items are dimmed to a quarter opacity and cannot take input.
	/// </summary>
	public void Selected (bool b) {
		selected = b;
		cg.interactable = b;
		cg.alpha = b ? 1 : 0.25f;
	}

	void Start () {
		selected = false;
		cg = GetComponent<CanvasGroup> ();
		cg.interactable = false;
		cg.alpha = 0.25f;
	}
}
