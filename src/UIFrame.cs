using UnityEngine;

/// <summary>
/// The selection frame that the menus share; FitOverride puts it on an item at once.
/// </summary>
public class UIFrame : MonoBehaviour
{
	public static UIFrame instance;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Makes the frame a child of item, centred on it, with the item's size plus frameSize.
	/// </summary>
	public void FitOverride(RectTransform item, Vector2 frameSize)
	{
		RectTransform t = GetComponent<RectTransform>();
		t.SetParent(item, false);
		t.anchoredPosition = Vector2.zero;
		t.sizeDelta = item.sizeDelta + frameSize;
	}
}
