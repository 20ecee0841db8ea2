using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// The yes/no box of Reset_MenuUI. Its object is the box: it hides itself in Awake, so it must
/// start active for instance to be set.
/// </summary>
public class UIConfirmation : MonoBehaviour
{
	public static UIConfirmation instance;
	/// <summary>
	/// The answer of the last Confirm; false until Yes is chosen and accepted.
	/// </summary>
	public bool yes;
	/// <summary>
	/// Index 0 is No and 1 is Yes, left to right.
	/// </summary>
	public Text[] items;
	bool pending;

	void Awake()
	{
		instance = this;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the box at item with No selected; horizontal steps choose, Action ends with the
	/// choice and Escape ends with no.
	/// </summary>
	public IEnumerator Confirm(RectTransform item)
	{
		gameObject.SetActive(true);
		RectTransform t = GetComponent<RectTransform>();
		t.SetParent(item, false);
		t.anchoredPosition3D = Vector3.zero;

		// Index 11 is No and 10 is Yes, as in Menu.
		items[0].text = Main.strings[11];
		items[1].text = Main.strings[10];

		yes = false;
		pending = true;
		UIFrame.instance.FitOverride(items[0].rectTransform, new Vector2(16, 16));
		Reset_InputHelper.hStep -= Next;
		Reset_InputHelper.hStep += Next;

		// The Action press that opened the box is this frame's, so input is read from the next one.
		while(pending)
		{
			yield return null;

			if(!pending)
				yield break;

			if(Input.GetButtonDown("Action"))
				Hide();
			else if(Input.GetButtonDown("Escape"))
				Cancel();
		}
	}

	/// <summary>
	/// Hides the box; a pending Confirm ends with no.
	/// </summary>
	public void Cancel()
	{
		yes = false;
		Hide();
	}

	void Hide()
	{
		pending = false;
		Reset_InputHelper.hStep -= Next;
		gameObject.SetActive(false);
	}

	void Next(int sign)
	{
		if(!pending) return;

		yes = sign > 0;
		UIFrame.instance.FitOverride(items[yes ? 1 : 0].rectTransform, new Vector2(16, 16));
	}
}
