/*
 * Shows an item dimmed to 25% alpha and non-interactive until Selected(true) is called; Selected
 * relies on Start having fetched the CanvasGroup.
 */
using UnityEngine;

public class MenuItemScript : MonoBehaviour {

	bool selected;
	CanvasGroup cg;

	public void Selected (bool isSelected) {
		selected = isSelected;
		cg.interactable = isSelected;
		cg.alpha = isSelected ? 1 : 0.25f;
	}

	void Start () {
		selected = false;
		cg = GetComponent<CanvasGroup> ();
		cg.interactable = false;
		cg.alpha = 0.25f;
	}
}
