/*
 * Drives a vertical menu of ItemTouch entries, each bound to a Text child. Input helper step
 * events move the highlight (Next) and change values (ItemNext), while the Action button or a
 * second click on the selected entry runs Accept. Accept can wait on a confirmation dialog before
 * invoking a button's action or applying a toggle, list or text field through ItemAccept. Settings
 * are read from and written to PlayerPrefs, QualitySettings and Screen, and ItemRefresh redraws
 * each label from its entry's state. All handlers share index, which is -1 when nothing is
 * selected, and wait, which blocks input while a confirmation or text edit is open; the
 * list-editing methods rebuild the items array through Setup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Reset_MenuUI : MonoBehaviour
{
	[Header("Main")]
	public GameObject menuRootObject;
	public GameObject previousMenu;
	public CanvasGroup cg;
	public ItemTouch[] items;
	public UnityEngine.Events.UnityEvent onEnable;
	public UnityEngine.Events.UnityEvent onDisable;
	/// <summary>
	/// While wait is true, Next, SimpleSelect, Select, Accept and ItemNext ignore input; setup
	/// gates the label fill in OnEnable.
	/// </summary>
	bool wait, setup = true;
	/// <summary>
	/// -1 means no entry is selected, so Accept and ItemNext do nothing until Next or Select picks
	/// one.
	/// </summary>
	int index = -1;
	/// <summary>
	/// ItemRefresh fills this for the "SetResolution" list and ItemAccept indexes it by listIndex,
	/// so that list must be refreshed with getValue before it is accepted.
	/// </summary>
	Resolution[] resolutions;

	[Header("Font")]
	public int curFontSize = 64;
	public int defFontSize = 32;

	[Header("Frame & Extra events")]
	public Vector2 frameSize = new Vector2(64, 0);

	/// <summary>
	/// Gives each entry with an empty nameOnStart an upper-cased label: the localized string at
	/// localizationIndex if one is set, otherwise its name.
	/// </summary>
	void Start ()
	{
		for(int i = 0; i < items.Length; i++)
		{
			if(items[i].nameOnStart.Length == 0)
			{
				if(items[i].localizationIndex != -1)
					items[i].nameOnStart = Main.strings[items[i].localizationIndex].ToUpper();
				else
					items[i].nameOnStart = items[i].name.ToUpper();

				if(items[i].type == ItemTouch.itemType.Button)
					items[i].itemText.text = items[i].nameOnStart;
			}
		}
	}
	/// <summary>
	/// Escape goes back only when a previous menu is set; Action starts Accept on each press.
	/// </summary>
	void Update()
	{
			if(Input.GetButtonDown("Action"))
				StartCoroutine(Accept());

			if(previousMenu != null)
				if(Input.GetButtonDown("Escape"))
					GoTo(previousMenu);
	}
	/// <summary>
	/// The step subscriptions are removed in OnDisable, so only enabled menus react to input.
	/// </summary>
	void OnEnable()
	{
		Reset_InputHelper.vStep += Next;
		Reset_InputHelper.hStep += ItemNext;
		if(Reset_GameManager.instance) Reset_GameManager.instance.currentUI = transform.parent.gameObject;
		// Clearing the selection here makes the Select call below treat the first entry as new, so
		// it is highlighted rather than accepted.
		index = -1;

		if(setup)
			for(int i = 0; i < items.Length; i++)
			{
				if(items[i].nameOnStart.Length == 0)
				{
					if(items[i].localizationIndex > -1)
						items[i].nameOnStart = Main.strings[items[i].localizationIndex].ToUpper();
					else
						items[i].nameOnStart = items[i].name.ToUpper();

					if(items[i].type == ItemTouch.itemType.Button)
						items[i].itemText.text = items[i].nameOnStart;
				}
			}
		
		// getValue true reloads every entry's value from the stored or live setting before drawing
		// it.
		for(int i = 0; i < items.Length; i++)
			ItemRefresh(items[i], true);

		// This needs at least one entry.
		if(UIFrame.instance)
			Select(items[0].itemText.rectTransform);

		onEnable.Invoke();

		if(cg)
			StartCoroutine(FadeIn());
	}
	/// <summary>
	/// Clearing wait and stopping coroutines keeps a menu that is hidden during a confirmation or
	/// fade from staying locked when it is shown again.
	/// </summary>
	void OnDisable()
	{
		Reset_InputHelper.vStep -= Next;
		Reset_InputHelper.hStep -= ItemNext;
		if(UIConfirmation.instance)
			UIConfirmation.instance.Cancel();
		wait = false;

		onDisable.Invoke();

		StopAllCoroutines();
	}
	void MobileAccept()
	{
		StartCoroutine(Accept());
	}
	/// <summary>
	/// Alpha rises by 4 per second of unscaled time, so the fade takes about 0.25 s even while the
	/// game is paused; MoveTowards lands exactly on 1, which ends the loop.
	/// </summary>
	IEnumerator FadeIn()
	{
		cg.alpha = 0;
		while(cg.alpha != 1)
		{
			cg.alpha = Mathf.MoveTowards(cg.alpha, 1, 4 * Time.unscaledDeltaTime);
			yield return null;
		}
	}
	public void Quit()
	{
		Application.Quit();
	}
	/// <summary>
	/// Wipes every saved preference, then writes back defaults: both volumes 0.5, quality 2 and
	/// glitch on, before saving through DataManager.
	/// </summary>
	public void ResetGameSaves()
	{
		PlayerPrefs.DeleteAll();
		
		PlayerPrefs.SetFloat("MusicVolume", 0.5f);
		PlayerPrefs.SetFloat("GlobalVolume", 0.5f);
		PlayerPrefs.SetInt("Quality", 2);
		PlayerPrefs.SetFloat("Glitch", 1);
		DataManager.Save();
	}
	/// <summary>
	/// Rebuilds items from the direct child Text components, inactive ones included, in hierarchy
	/// order. Positions that already had an entry keep the old entry, and any further position gets
	/// a fresh one bound to its Text. Example: 3 old entries and 4 child Texts leave entries 0 to 2
	/// as they were and add entry 3 named "unnamed". Old entries beyond the Text count are dropped.
	/// </summary>
	public void Setup()
	{
		ItemTouch[] oldItems = new ItemTouch[items.Length];
		if(items.Length > 0)
			oldItems = items;

		List<Text> allTexts = new List<Text>(GetComponentsInChildren<Text>(true));
		List<Text> texts = new List<Text>();
		for(int i = 0; i < allTexts.Count; i++)
			if(allTexts[i].transform.parent == transform)
				texts.Add(allTexts[i]);

		items = new ItemTouch[texts.Count];

		for(int i = 0; i < items.Length; i++)
		{
			items[i] = new ItemTouch();
			items[i].itemText = texts[i];
			items[i].itemTransform = texts[i].rectTransform;

			// The kept old entry keeps its own itemText and itemTransform rather than texts[i].
			if(i < oldItems.Length)
				items[i] = oldItems[i];

			items[i].itemTransform.gameObject.name = items[i].name;
			items[i].itemText.text = items[i].name.ToUpper();
			items[i].itemText.color = Color.grey;
			items[i].itemText.fontSize = this.defFontSize;
		}
	}
	/// <summary>
	/// Swaps the entries at itemIndex and itemIndex + sign; both must be in range. Example:
	/// itemIndex 1 and sign 1 give new[1] = old[2] and new[2] = old[1].
	/// </summary>
	public void MoveItem(int itemIndex, int sign = 1)
	{
		ItemTouch[] oldItems = new ItemTouch[items.Length];
		oldItems = items;
		// oldItems still refers to the previous array, so the reads below are not affected by the
		// writes.
		items = new ItemTouch[items.Length];

		for(int i = 0; i < items.Length; i++)
		{
			items[i] = new ItemTouch();

			if(i == itemIndex)
				items[i] = oldItems[i + sign];
			else if(i == itemIndex + sign)
				items[i] = oldItems[i - sign];
			else
				items[i] = oldItems[i];
		}
		
		// Moves the entry that started at itemIndex to its new sibling slot, so the Setup call
		// below finds the Texts in the swapped order.
		items[itemIndex + sign].itemTransform.SetSiblingIndex(itemIndex + sign);
		Setup();
	}
	/// <summary>
	/// Removes the entry at dIndex, keeping the order of the others; the list must not be empty.
	/// </summary>
	public void DeleteItem(int dIndex)
	{
		ItemTouch[] newItems = new ItemTouch[items.Length - 1];

		for(int i = 0; i < newItems.Length; i++)
		{
			if(i < dIndex)
				newItems[i] = items[i];
			else
				newItems[i] = items[i + 1];
		}
		
		// DestroyImmediate removes the object at once, so the Setup call below no longer finds its
		// Text among the children.
		if(items[dIndex].itemTransform != null)
			DestroyImmediate(items[dIndex].itemTransform.gameObject);

		items = new ItemTouch[newItems.Length];

		for(int i = 0; i < items.Length; i++)
			items[i] = newItems[i];
		
		Setup();
	}
	public void CloneItem(int cIndex)
	{
		ItemTouch[] newItems = new ItemTouch[items.Length + 1];

		// The clone of the entry at cIndex stands at cIndex + 1, bound to its own new Text.
		for(int i = 0; i < newItems.Length; i++)
		{
			if(i <= cIndex)
				newItems[i] = items[i];
			else
				newItems[i] = items[i - 1];
		}
		
		// The new object is placed just after the source so that hierarchy order matches the
		// array.
		GameObject g = new GameObject(items[cIndex].name);
		g.transform.SetParent(transform);
		g.transform.SetSiblingIndex(cIndex + 1);
		Text cloneText = g.AddComponent<Text>();
		// MemberwiseClone is shallow: the clone shares reference fields such as itemAction and
		// listItems with the source until they are replaced.
		newItems[cIndex + 1] = items[cIndex].Clone();
		newItems[cIndex + 1].itemText = cloneText;
		newItems[cIndex + 1].itemTransform = cloneText.rectTransform;

		items = new ItemTouch[newItems.Length];

		for(int i = 0; i < items.Length; i++)
			items[i] = newItems[i];
		
		Setup();
	}
	/// <summary>
	/// Inserts a blank entry with its own new Text at atIndex in both the array and the hierarchy;
	/// Setup then names and styles it.
	/// </summary>
	public void AddNewItem(int atIndex)
	{
		ItemTouch[] oldItems = new ItemTouch[items.Length];
		oldItems = items;
	
		GameObject g = new GameObject("New Menu Item");
		g.transform.SetParent(transform);
		g.transform.SetSiblingIndex(atIndex);
		Text newText = g.AddComponent<Text>();
		items = new ItemTouch[oldItems.Length + 1];

		// Entries from atIndex onward move up by one place; the new Text's entry takes atIndex.
		for(int i = oldItems.Length - 1; i >= 0; i--)
		{
			items[i] = new ItemTouch();
			if(i < atIndex)
				items[i] = oldItems[i];
			else
				items[i + 1] = oldItems[i];
		}
		items[atIndex] = new ItemTouch();
		items[atIndex].name = g.name;
		items[atIndex].itemText = newText;
		items[atIndex].itemTransform = newText.rectTransform;
		Setup();
	}
	/// <summary>
	/// Enabling the target first lets its OnEnable subscribe to input before this menu's OnDisable
	/// unsubscribes its own handlers.
	/// </summary>
	public void GoTo(GameObject nextObj)
	{
		nextObj.SetActive(true);
		if(menuRootObject == null)
			gameObject.SetActive(false);
		else
			menuRootObject.SetActive(false);
	}
	/// <summary>
	/// Moves the selection to the nearest active entry, wrapping at either end.
	/// </summary>
	public void Next(int sign = 1)
	{
		if(wait)return;
		// After the flip a positive sign steps toward lower indexes. Example: 4 entries, index -1,
		// sign 1 gives a first candidate of -2, which wraps to 3; sign -1 gives 0.
		sign*=-1;
		int nextIndex = this.index;
		
		// The loop tries at most Length - 1 candidates; if none is active, or there is only one
		// entry, the selection stays put but the sound still plays.
		for(int i = items.Length - 1; i > 0; i--)
		{
			nextIndex += sign;
			
			if(nextIndex > items.Length - 1)
				nextIndex = 0;
			else if(nextIndex < 0)
				nextIndex = items.Length - 1;

			if(items[nextIndex].itemTransform.gameObject.activeInHierarchy)
			{
				this.index = nextIndex;
				ItemSelect();
				SimpleSelect();
				break;
			}
		}

		SoundManager.PlaySound(0);
	}
	/// <summary>
	/// Highlights the entry at index with the large font, white colour and the frame, and dims
	/// every other entry to the default font at about a quarter opacity.
	/// </summary>
	public void SimpleSelect()
	{
		if(wait) return;

		for(int i = 0; i < items.Length; i++)
		{
			if(index == i)
			{
				items[i].itemText.fontSize = this.curFontSize;
				items[i].itemText.color = Color.white;

				UIFrame.instance.FitOverride(items[i].itemTransform, this.frameSize);
			}
			else
			{
				items[i].itemText.fontSize = defFontSize;
				items[i].itemText.color = new Color(1,1,1,0.2509804f);
			}
		}
	}
	/// <summary>
	/// Pointer selection: picking a new entry selects it and moves the frame, and picking the
	/// selected entry again runs Accept. If tSelect matches no entry, every entry is dimmed and
	/// index is kept.
	/// </summary>
	public void Select(RectTransform tSelect)
	{
		if(wait) return;

		for(int i = 0; i < items.Length; i++)
		{
			if(tSelect == items[i].itemTransform)
			{
				items[i].itemText.fontSize = this.curFontSize;
				items[i].itemText.color = Color.white;

				if(index != i)
				{
					UIFrame.instance.FitOverride(items[i].itemTransform, this.frameSize);

					index = i;
					ItemSelect();
				}
				else
					StartCoroutine(Accept());
			}
			else
			{
				items[i].itemText.fontSize = defFontSize;
				items[i].itemText.color = new Color(1,1,1,0.2509804f);
			}
		}
	}
	void GoAccept()
	{
		StartCoroutine(Accept());
	}
	/// <summary>
	/// Sets wait at once so repeated presses cannot start a second accept while this one runs.
	/// </summary>
	IEnumerator Accept()
	{
		if(wait || index < 0) yield break;
		wait = true;

		ItemTouch item = items[this.index];

		// Entries marked confirm show the dialog and wait for its answer; the action runs only on
		// yes, and the frame is refitted either way.
		if(item.confirm)
		{
			SoundManager.PlaySound(0);
			UIConfirmation.instance.gameObject.SetActive(true);
			yield return StartCoroutine(UIConfirmation.instance.Confirm(item.itemTransform));
			// wait is cleared before ItemAccept because a Field entry sets it again and holds it
			// until typing ends.
			wait = false;

			SoundManager.PlaySound(1);
			if(UIConfirmation.instance.yes)
			{
				if(item.type == ItemTouch.itemType.Button)
					item.itemAction.Invoke();
				else
					ItemAccept(item);

				if(TitleCameraBG.instance)
					TitleCameraBG.instance.StartGlitch(false, 0);

				yield return new WaitForEndOfFrame();
			}

			UIFrame.instance.FitOverride(item.itemTransform, this.frameSize);
		}
		else
		{
			wait = false;
			
			SoundManager.PlaySound(1);
			if(item.type == ItemTouch.itemType.Button)
				item.itemAction.Invoke();
			else
				ItemAccept(item);

			if(TitleCameraBG.instance)
				TitleCameraBG.instance.StartGlitch(false, 0);

			yield return new WaitForEndOfFrame();
		}
	}
	/// <summary>
	/// Applies an accepted non-button entry, then redraws its label from the new state and refits
	/// the frame; slider entries change only through ItemNext.
	/// </summary>
	void ItemAccept(ItemTouch item)
	{
		if(item.type == ItemTouch.itemType.Toggle)
		{
			item.toggleState = !item.toggleState;

			// The keys "vSyncCount" and "fullScreen" go to the engine settings; any other toggle
			// key is stored as 1 or 0.
			if(item.keyName == "vSyncCount")
				QualitySettings.vSyncCount = item.toggleState ? 1 : 0;
			else if(item.keyName == "fullScreen")
				Screen.fullScreen = item.toggleState;
			else
			{
				PlayerPrefs.SetFloat(item.keyName, item.toggleState ? 1 : 0);
				if(item.keyName == "Glitch")
					AnalogGlitch.instance.glitchOn = item.toggleState;
			}
		}
		if(item.type == ItemTouch.itemType.List)
		{
			// The resolution change keeps the current full-screen state; other list keys store the
			// index, and "Language" and "Quality" reload scene 1 to take effect.
			if(item.keyName == "SetResolution")
				Screen.SetResolution(resolutions[item.listIndex].width, resolutions[item.listIndex].height, Screen.fullScreen);
			else
			{
				PlayerPrefs.SetInt(item.keyName, item.listIndex);
				if(item.keyName == "Language")
				{
					Main.ChangeLanguage();
					LoadingScreenManager.LoadScene(1, false);
				}
				if(item.keyName == "Quality")
				{
					LoadingScreenManager.LoadScene(1, false);
				}
			}
		}
		if(item.type == ItemTouch.itemType.Field)
		{
			// Input stays locked until OnTypingEnd runs from the field's end-edit event.
			wait = true;
			item.field.interactable = true;
			item.field.ActivateInputField();
			item.field.onEndEdit.AddListener(delegate(string a){OnTypingEnd(item);});
		}

		ItemRefresh(item);
		UIFrame.instance.FitOverride(item.itemTransform, this.frameSize);
	}
	/// <summary>
	/// Ends a text edit: the field is closed, its text is saved when there is a key, and input is
	/// released.
	/// </summary>
	void OnTypingEnd(ItemTouch item)
	{
		item.field.DeactivateInputField();
		item.field.interactable = false;
		if(item.keyName != string.Empty)
			PlayerPrefs.SetString(item.keyName, item.field.text);

		UIFrame.instance.FitOverride(item.itemTransform, this.frameSize);
		wait = false;
	}
	/// <summary>
	/// Redraws an entry's label from its state; with getValue it first loads that state from the
	/// stored or live setting.
	/// </summary>
	void ItemRefresh(ItemTouch item, bool getValue = false)
	{
		if(item.type == ItemTouch.itemType.Button)
			if(item.itemText.text != item.nameOnStart)
				item.itemText.text = item.nameOnStart;

		if(item.type == ItemTouch.itemType.Toggle)
		{			
			if(getValue)
			{
				if(item.keyName == "vSyncCount")
					item.toggleState = QualitySettings.vSyncCount > 0;
				else if(item.keyName == "fullScreen")
					item.toggleState = Screen.fullScreen;
				else
					item.toggleState = PlayerPrefs.GetFloat(item.keyName) > 0;
			}

			// Example: nameOnStart "VSYNC" with the toggle on shows "VSYNC ON".
			item.itemText.text = item.nameOnStart + (item.toggleState ? " ON" : " OFF");
		}
		if(item.type == ItemTouch.itemType.Slider)
		{
			if(getValue)
				item.sliderValue = PlayerPrefs.GetFloat(item.keyName);

			// Example: a slider value of 0.5 shows " 50%" after the name.
			string valueText = string.Format(" {0}%", Mathf.RoundToInt(item.sliderValue * 100).ToString());
			item.itemText.text = item.nameOnStart + valueText;
		}
		if(item.type == ItemTouch.itemType.List)
		{	
			if(getValue)
			{
				if(item.keyName == "SetResolution")
				{
					// Builds the choices from the screen's resolutions as "WIDTHXHEIGHT", e.g.
					// "1920X1080", and selects the one matching the current resolution; if none
					// matches, listIndex keeps its old value.
					resolutions = Screen.resolutions;
					item.listItems = new string[resolutions.Length];

					for(int i = 0; i < resolutions.Length; i ++)
					{
						item.listItems[i] = resolutions[i].width.ToString() + "X" + resolutions[i].height.ToString();

						if(Screen.currentResolution.width == resolutions[i].width)
							if(Screen.currentResolution.height == resolutions[i].height)
								item.listIndex = i;
					}
				}
				else if(item.keyName.Length > 0)
					item.listIndex = PlayerPrefs.GetInt(item.keyName);
			}
			// Only the selected list entry shows its current choice between angle brackets; the
			// others show their name.
			if((index > -1) && (item == items[index]))
			{
				string valueText = string.Format("< {0} >", item.listItems[item.listIndex].ToUpper());
				item.itemText.text = valueText;
			}
			else
				item.itemText.text = item.nameOnStart;
		}
		if(item.type == ItemTouch.itemType.Field)
			if(getValue)
				item.field.text = PlayerPrefs.GetString(item.keyName);
	}
	/// <summary>
	/// Updates the labels of list entries after the selection moves, so the chosen choice is shown
	/// only on the selected one.
	/// </summary>
	void ItemSelect()
	{
		for(int i = 0; i < items.Length; i ++)
		{
			ItemTouch item = items[i];
			
			if(item.type == ItemTouch.itemType.List)
			{
				if(i == index)
				{
					string valueText = string.Format("< {0} >", item.listItems[item.listIndex].ToUpper());
					item.itemText.text = valueText;
				}
				else
					item.itemText.text = item.nameOnStart;
			}
		}
	}
	/// <summary>
	/// Handles a horizontal step on the selected entry.
	/// </summary>
	void ItemNext(int sign)
	{
		if(wait || index < 0) return;
		ItemTouch item = items[this.index];
		if(item.type == ItemTouch.itemType.Slider)
		{
			// Steps of 0.1 are clamped to 0..1, e.g. 0.95 + 0.1 gives 1; the value is saved and
			// applied to the global or music volume at once.
			item.sliderValue = Mathf.Clamp01(item.sliderValue + (sign * 0.1f));
			PlayerPrefs.SetFloat(item.keyName, item.sliderValue);

			if(item.keyName == "GlobalVolume")
				AudioListener.volume = item.sliderValue;
			if(item.keyName == "MusicVolume")
				MusicBox.musicVolume = item.sliderValue;
		}
		if(item.type == ItemTouch.itemType.List)
		{
			// Wraps at both ends: +1 on the last choice goes to 0 and -1 on 0 goes to the last.
			// The new index is stored only when the entry is accepted.
			int nextListIndex = item.listIndex;
			nextListIndex+=sign;

			if(nextListIndex < 0)
				item.listIndex = item.listItems.Length - 1;
			else
				if(nextListIndex >= item.listItems.Length)
					item.listIndex = 0;
				else
					item.listIndex = nextListIndex;
		}

		SoundManager.PlaySound(0);
		ItemRefresh(item);
	}
}
/// <summary>
/// One menu line: how it is labelled, what kind of control it is, the setting key it drives and its
/// current value.
/// </summary>
[System.Serializable]
public class ItemTouch
{
	public string name = "unnamed";
	/// <summary>
	/// -1 means the label comes from name instead of Main.strings.
	/// </summary>
	public int localizationIndex = -1;
	/// <summary>
	/// Base label for the entry; when empty it is filled from the localized string or the name, and
	/// values are appended to it.
	/// </summary>
	public string nameOnStart;
	public enum itemType{Button, Toggle, Slider, List, Field};
	public itemType type;
	public UnityEngine.Events.UnityEvent itemAction;
	public Text itemText;
	public RectTransform itemTransform;
	public bool confirm;
	/// <summary>
	/// PlayerPrefs key, except "vSyncCount", "fullScreen" and "SetResolution", which act on the
	/// live engine settings instead.
	/// </summary>
	public string keyName;
	//Slider
	public float sliderValue;
	//Toggle
	public bool toggleState;
	//List
	public int listIndex;
	public string[] listItems;
	//Text
	public InputField field;

	public ItemTouch Clone() { return (ItemTouch)MemberwiseClone(); }
}
