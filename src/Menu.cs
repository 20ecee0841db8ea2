/*
 * Builds and runs a text menu under a Unity UI canvas, moved through by axis steps and confirmed
 * by accept and back events. Setup, AddItem, InsertItem, DeleteItem and Reset create or remove
 * child Text objects, a frame image and a Yes/No dialog, and SetItems rebuilds the parallel arrays
 * items, itemsName and itemsData from the child Text components. While enabled, the menu listens
 * to UIManager's OnAccept, OnBack and OnAxisStep events, and its handlers act only when
 * UIManager.activeUI is this menu and UIManager.waiting is false. Start localizes labels and loads
 * stored settings, ItemUpdate redraws every label and attaches the frame to the selected item, and
 * FrameRectUpdate eases the frame's size every frame. Accept can pass through the confirmation
 * dialog before AcceptEnd applies the item's action according to its item_type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

[AddComponentMenu("FenvoTor/Menu")]
public class Menu : MonoBehaviour {

	public enum menu_types { Vertical, Horizontal }

	public menu_types type = menu_types.Vertical;
	public UnityEvent h_methods;

	/// <summary>
	/// items[i], itemsName[i] and itemsData[i] describe the same entry; SetItems rebuilds all three
	/// together, and any entry beyond the data it is given stays at the array default.
	/// </summary>
	public Text[] items;
    /// <summary>
    /// Index 0 is the No label and index 1 is the Yes label; cd_itemsTransform follows the same
    /// order.
    /// </summary>
    public Text[] cd_items;
    public MenuItemData[] itemsData;
	public string[] itemsName;
    public MenuStyle style;
    public MenuStyle customStyle;

    public CanvasGroup cg;
    public CanvasGroup cd_cg;
    public RectTransform t;
    public RectTransform cd_t;
    public RectTransform[] cd_itemsTransform;
    public RectTransform frame_t;

    public Image frame_img;

    /// <summary>
    /// Selected entry in the parallel arrays; Next keeps it within 0..items.Length-1 by wrapping.
    /// </summary>
    int index;
    string currentLang;
    /// <summary>
    /// For Language items, h_index is an index into this array.
    /// </summary>
    string[] languages = Main.languages;

    /// <summary>
    /// cd_yes is true when the frame sits on Yes; confirmation is true while the dialog is shown
    /// and axis input only moves between No and Yes.
    /// </summary>
    bool cd_yes;
    bool confirmation;

    Coroutine sliderMode;
    static System.Action<GameObject> fb;

	/// <summary>
	/// Every enabled menu subscribes, so each handler must check UIManager.activeUI itself;
	/// OnDisable removes the same three handlers.
	/// </summary>
	void OnEnable() {

		UIManager.OnAccept += Accept;
		UIManager.OnBack += Back;
		UIManager.OnAxisStep += AxisAction;

	}

	void OnDisable() {

		UIManager.OnAccept -= Accept;
		UIManager.OnBack -= Back;
		UIManager.OnAxisStep -= AxisAction;

	}

	public void ResetStyle() {

		// Restores the defaults in MenuStyle: size 28 grey for normal items and size 64 white for
		// the selected one.
		style = new MenuStyle ();

	}

	public void Reset() {

		// Children are gathered into a list first so that destroying them does not change the
		// transform enumeration while it is running.
		List<GameObject> childrens = new List<GameObject> (); 

		foreach (Transform child in transform)
			childrens.Add (child.gameObject);
		
		childrens.ForEach( child => DestroyImmediate(child));

		// An empty data list leaves items, itemsName and itemsData as empty arrays, because every
		// child Text has already been destroyed.
		SetItems (new List<MenuItemData> ());

		DestroyImmediate (GetComponent<CanvasGroup> ());
		DestroyImmediate (GetComponent<ContentSizeFitter> ());
        // Only the layout group that matches the current type is removed, so type must still match
        // the component that Setup or SwitchMenuType added.
        if(type == menu_types.Vertical)
		    DestroyImmediate (GetComponent<VerticalLayoutGroup> ());
        if(type == menu_types.Horizontal)
            DestroyImmediate(GetComponent<HorizontalLayoutGroup>());

    }

	/// <summary>
	/// t has to be assigned before CreateFrame and CreateComfirmDialog call t.Find. AddItem comes
	/// last so that SetItems can collect the new Text. The first menu under a root with no
	/// UIManager adds one and becomes the active UI.
	/// </summary>
	public void Setup() {

		t = GetComponent<RectTransform> ();

		if (t.root.GetComponent<UIManager> () == null) {
			t.root.gameObject.AddComponent<UIManager> ();
			UIManager.activeUI = GetComponent<Menu> ();
		}

        if (type == menu_types.Vertical)
		    gameObject.AddComponent<VerticalLayoutGroup> ();

        if (type == menu_types.Horizontal)
            gameObject.AddComponent<HorizontalLayoutGroup>();

        ContentSizeFitter fitter = gameObject.AddComponent<ContentSizeFitter>();
		// Preferred size on both axes lets the menu's rect grow and shrink with its items.
		fitter.horizontalFit = fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

		cg = gameObject.AddComponent<CanvasGroup> ();

        CreateFrame ();
        CreateComfirmDialog();

		AddItem ("Item");

	}

    public void SwitchMenuType()
    {

        // The layout group and the type field are swapped together, which keeps Reset able to find
        // the matching group.
        if(type == menu_types.Horizontal)
        {
            Debug.Log(type);
            var _horizontalLayoutGroup = GetComponent<HorizontalLayoutGroup>();
            if (_horizontalLayoutGroup)
                DestroyImmediate(_horizontalLayoutGroup);
            gameObject.AddComponent<VerticalLayoutGroup>();
            type = menu_types.Vertical;
        }
        else if(type == menu_types.Vertical)
        {
            Debug.Log(type);
            var _verticalLayoutGroup = GetComponent<VerticalLayoutGroup>();
            if (_verticalLayoutGroup)
                DestroyImmediate(_verticalLayoutGroup);
            gameObject.AddComponent<HorizontalLayoutGroup>();
            type = menu_types.Horizontal;
        }

    }

    public void CreateFrame()
    {

        // The name check stops repeated setup from creating a second frame.
        if (t.Find("Frame") == null)
        {

            GameObject frameGO = new GameObject("Frame");
            frame_t = frameGO.AddComponent<RectTransform>();
            // Stretched anchors with a zero sizeDelta make the frame cover its parent exactly;
            // FrameRectUpdate later adds its margin through sizeDelta.
            frame_t.anchorMin = Vector2.zero;
            frame_t.anchorMax = Vector2.one;
            frame_t.SetParent(transform);
            frame_t.sizeDelta = Vector2.zero;
            frame_t.localPosition = Vector2.zero;
            frame_t.localScale = Vector3.one;

            frame_img = frameGO.AddComponent<Image>();

            frame_img.type = Image.Type.Tiled;
            // With fillCenter off, the tiled image shows only the border around the selected item.
            frame_img.fillCenter = false;
            frame_img.color = new Color(1, 1, 1, 0.25f);

            LayoutElement layoutElement = frameGO.AddComponent<LayoutElement>();
            // ignoreLayout keeps the layout group from placing the frame as if it were a menu
            // item.
            layoutElement.ignoreLayout = true;

        }

    }

    public void CreateComfirmDialog()
    {

        if (t.Find("ConfirmDialog") == null)
        {

            GameObject dialogGO = new GameObject("ConfirmDialog");
            cd_t = dialogGO.AddComponent<RectTransform>();
            // Anchoring at the parent's bottom-right corner puts the dialog there once Accept
            // reparents it to an item.
            cd_t.anchorMin = new Vector2(1, 0);
            cd_t.anchorMax = new Vector2(1, 0);
            cd_t.transform.SetParent(transform);
            cd_t.transform.localPosition = Vector3.zero;
            cd_t.transform.localScale = Vector3.one;

            Image background = dialogGO.AddComponent<Image>();
            background.color = new Color(0, 0, 0, 0.75f);

            LayoutElement layoutElement = dialogGO.AddComponent<LayoutElement>();
            layoutElement.ignoreLayout = true;

            ContentSizeFitter fitter = dialogGO.AddComponent<ContentSizeFitter>();
            fitter.horizontalFit = fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            HorizontalLayoutGroup group = dialogGO.AddComponent<HorizontalLayoutGroup>();
            group.padding = new RectOffset(8, 8, 8, 8);
            group.spacing = 16;

            // An overriding Canvas with sortingOrder 1 draws the dialog above the rest of the
            // menu.
            Canvas canvasOverride = dialogGO.AddComponent<Canvas>();
            canvasOverride.overrideSorting = true;
            canvasOverride.sortingOrder = 1;

            cd_cg = dialogGO.AddComponent<CanvasGroup>();

            cd_items = new Text[2];
            cd_itemsTransform = new RectTransform[2];

            // Both dialog labels are named "Text", and that is the name SetItems uses to keep them
            // out of the items array.
            GameObject cd_item_go0 = new GameObject("Text");
            cd_item_go0.transform.SetParent(dialogGO.transform);
            cd_item_go0.transform.localScale = Vector3.one;
            cd_items[0] = cd_item_go0.AddComponent<Text>();
            cd_items[0].fontSize = 24;
            cd_items[0].text = "No";
            cd_itemsTransform[0] = cd_item_go0.GetComponent<RectTransform>();

            GameObject cd_item_go1 = new GameObject("Text");
            cd_item_go1.transform.SetParent(dialogGO.transform);
            cd_item_go1.transform.localScale = Vector3.one;
            cd_items[1] = cd_item_go1.AddComponent<Text>();
            cd_items[1].fontSize = 24;
            cd_items[1].text = "Yes";
            cd_itemsTransform[1] = cd_item_go1.GetComponent<RectTransform>();

        }
    }

	/// <summary>
	/// itemsName must be at least as long as items, and each name is written to both the object
	/// name and its displayed text.
	/// </summary>
	public void RefreshNames() {

		for (int i = 0; i < items.Length; i++) {

			items [i].name = itemsName [i];
			items [i].text = itemsName [i];

		}

	}

	/// <summary>
	/// Returns a list copy of itemsData so callers can insert or remove entries before handing it
	/// to SetItems.
	/// </summary>
	List<MenuItemData> OldItemsData() {

		List<MenuItemData> _itemsData = new List<MenuItemData> ();

		if (itemsData.Length > 0)
			for (int i = 0; i < itemsData.Length; i++)
				_itemsData.Add (itemsData [i]);

		return _itemsData;

	}

	public void AddItem (string newItemName) {
		
		// The guard tests this menu object's own name, not newItemName.
		if (name != string.Empty) {

			List<MenuItemData> _itemsData = OldItemsData ();

			GameObject newItem = new GameObject (newItemName);
			newItem.transform.SetParent (transform);
			// Using the current item count as the sibling index places the new object after the
			// existing items.
			newItem.transform.SetSiblingIndex (items.Length);
			newItem.transform.localScale = Vector3.one;
			Text t_script = newItem.AddComponent<Text> ();
			t_script.text = newItemName;
			t_script.fontSize = 24;

			// The old data is passed unchanged, so the new item, which comes last, gets no data
			// entry from the list.
			SetItems (_itemsData);

		}
		
	}

	/// <summary>
	/// Inserts a copy-styled item right after c_index and a fresh data entry in the matching slot.
	/// For example, data [A,B,C] with c_index 0 becomes [A,new,B,C].
	/// </summary>
	public void InsertItem (int c_index) {

		if (c_index < items.Length) {

			List<MenuItemData> _itemsData = new List<MenuItemData> ();

			// The loop runs one step past the old count so that the last old entry can shift up by
			// one.
			for (int i = 0; i < OldItemsData ().Count + 1; i++) {

				if (i < c_index + 1)
					_itemsData.Add (OldItemsData () [i]);

				if (i == c_index + 1)
					_itemsData.Add (new MenuItemData ());
				
				if (i > c_index + 1)
					_itemsData.Add (OldItemsData () [i - 1]);

			}

			string newItemName = itemsName [c_index] + "*copy";

			GameObject newItem = new GameObject (newItemName);
			newItem.transform.SetParent (transform);
			newItem.transform.SetSiblingIndex (c_index + 1);
			newItem.transform.localScale = Vector3.one;
			newItem.transform.localPosition = Vector3.zero;
			Text newItem_text_script = newItem.AddComponent<Text> ();
			newItem_text_script.text = newItemName;
			// Font size, font and color are copied from the item being duplicated, not taken from
			// the style.
			newItem_text_script.fontSize = items [c_index].fontSize;
			newItem_text_script.font = items [c_index].font;
			newItem_text_script.color = items [c_index].color;

			SetItems (_itemsData);

		}

	}

	public void DeleteItem (int d_index) {
		
		if(d_index < items.Length) {
			
			List<MenuItemData> _itemsData = OldItemsData ();
			_itemsData.RemoveAt (d_index);

			// DestroyImmediate removes the Text before SetItems searches the children, so the
			// deleted item is not collected again.
			if (items [d_index].gameObject != null)
				DestroyImmediate (items [d_index].gameObject);

			items = new Text[0];

			SetItems (_itemsData);

		}

	}

	/// <summary>
	/// GetComponentsInChildren without includeInactive skips inactive objects. Any Text named
	/// "Text" is left out, and data is matched to texts by position only.
	/// </summary>
	void SetItems(List<MenuItemData> data) {

		Text[] childTexts = GetComponentsInChildren<Text> ();
		List<Text> itemTexts = new List<Text> ();

		for (int i = 0; i < childTexts.Length; i++) {

		    if (childTexts[i].name != "Text")
		        itemTexts.Add (childTexts [i]);
		}

		items = new Text[itemTexts.Count];
		itemsName = new string[itemTexts.Count];
		itemsData = new MenuItemData[itemTexts.Count];

		for (int i = 0; i < itemTexts.Count; i++) {

			items [i] = itemTexts [i];
			itemsName [i] = itemTexts [i].text;
			if(i < data.Count)
				itemsData [i] = data [i];

		}

	}

	public void StartLevel(int nextLevelIndex) {
		
		StartCoroutine ( LoadLevel (2) );
	}

	/// <summary>
	/// The fade-out coroutine is awaited first. WaitForSeconds then counts scaled time before the
	/// scene at the given build index is loaded.
	/// </summary>
	public IEnumerator LoadLevel(int index) {

		Coroutine fading = StartCoroutine ( Fading (false) );

		yield return fading;

		yield return new WaitForSeconds (2);

		SceneManager.LoadScene (index);

	}

	void Start() {

		// Language is kept as the int index that Main reads; a missing key gives 0, English.
		currentLang = languages [PlayerPrefs.GetInt ("Language")].ToUpper ();

		style = UIManager.style;

		// Both canvas groups start hidden, so the menu shows only after Fading(true) runs.
		cg.alpha = 0;
        cd_cg.alpha = 0;

        cd_items[0].text = Main.strings[11];
        cd_items[1].text = Main.strings[10];

		for (int i = 0; i < items.Length; i++) {

			// A localizationIndex of -1 or one past the end of Main.strings keeps the label set in
			// the scene.
			if (itemsData [i].localizationIndex != -1 && itemsData [i].localizationIndex < Main.strings.Count) {

				itemsName [i] = Main.strings [itemsData [i].localizationIndex];
				items [i].text = itemsName [i];

			}

			if (itemsData [i].type == item_type.Resolutions) {

				// The resolution list is re-read here; ItemUpdate later indexes it with h_index.
				itemsData[i].resolutions = Screen.resolutions;

				if (itemsData [i].resolutions.Length > 0)
				{
					string resolution = Screen.width + "x" + Screen.height;

					if (i == index)
						items[i].text = itemsName[i] + " <color=#fc0><" + resolution + "></color>";
					else
						items[i].text = itemsName[i] + " " + Screen.width + "x" + Screen.height;
				
				}

			}

			if (itemsData [i].type == item_type.Language && languages.Length > 0) {

				itemsData [i].h_index = PlayerPrefs.GetInt ("Language");
				string lang = languages [itemsData[i].h_index].ToUpper();

				if (i == index)
					items [i].text = "<color=#fc0><" + lang + "></color>";
				else
					items [i].text = currentLang;

			}

			if (itemsData [i].type == item_type.Toggle) {

				// t_state holds the fullscreen value the next Accept will apply. In windowed mode
				// it is true and shows ON, and AcceptEnd then applies it and flips it.
				itemsData [i].t_state = !Screen.fullScreen;

				if (i == index)
					items [i].text += itemsData [i].t_state ? " <color=#fc0>ON</color>" : " <color=#fc0>OFF</color>";
				else
					items [i].text += itemsData [i].t_state ? " ON" : " OFF";

			}

			if (itemsData [i].type == item_type.Slider) {
				
				// A key that was never saved reads as 0, shown as 0%. A stored 0.5 rounds to 50%.
				itemsData [i].s_value = PlayerPrefs.GetFloat (itemsData [i].s_name);

				int s_fixed = Mathf.RoundToInt(itemsData [i].s_value * 100);

				if (i == index)
					items [i].text += " <color=#fc0><" + s_fixed.ToString () + "%></color>";
				else
					items [i].text += " " + s_fixed.ToString () + "%";

			}

		}

		// ItemUpdate rewrites the labels of Resolutions, Language, Toggle and Slider items and
		// applies the style and frame to every item.
		ItemUpdate ();

		StartCoroutine (FrameRectUpdate ());

	}

	void Update() {

		if (UIManager.activeUI == this) {

			// The axis across the menu's direction adjusts sliders. Holding it beyond 0.75 calls
			// SliderUpdate every frame, and SliderUpdate changes only Slider items.
			if (type == menu_types.Vertical && Mathf.Abs(UIManager.h) > .75f)
				SliderUpdate (UIManager.h);
            
			if (type == menu_types.Horizontal && Mathf.Abs(UIManager.v) > .75f)
				SliderUpdate (UIManager.v);

		}

	}

	public IEnumerator Fading(bool on) {

		// Waits until no other transition holds UIManager.waiting, so only one fade runs at a
		// time.
		while (UIManager.waiting)
			yield return null;

        // Fading out while the dialog is open closes it and moves the frame back to the selected
        // item.
        if (!on && confirmation)
        {
            confirmation = false;
            cd_cg.alpha = 0;
            cd_yes = false;
            frame_t.SetParent(t);
            frame_t.localScale = Vector3.one;
            frame_t.SetParent(items[index].rectTransform);
        }

		// When fading in on an inactive selected item, Next(true) moves to an active one and
		// redraws through ItemUpdate.
		if (on && !items[index].gameObject.activeInHierarchy)
			Next(true);
		else
			ItemUpdate();

        // waiting blocks Accept, Back and AxisAction on every menu during the fade. At rate 4 per
        // second, a full fade takes 0.25 s of unscaled time.
        UIManager.waiting = true;
		float new_alpha = on ? 1 : 0;

		while (cg.alpha != new_alpha) {

			cg.alpha = Mathf.MoveTowards (cg.alpha, new_alpha, Time.unscaledDeltaTime * 4);

			yield return null;

		}

		yield return new WaitForEndOfFrame();

        UIManager.waiting = false;
	}

	public void SetNewRes() {

		// h_index is the entry chosen through ItemNext; the current fullscreen mode is kept.
		int h = itemsData [index].h_index;
		Screen.SetResolution (itemsData [index].resolutions [h].width, itemsData [index].resolutions [h].height, Screen.fullScreen);

	}
	
	public void SetFullscreen() {

		Screen.fullScreen = itemsData[index].t_state;

        // The cursor is hidden when fullscreen is being turned on and shown when it is being
        // turned off.
        Cursor.visible = !itemsData[index].t_state;

	}

	public void NextUI(MonoBehaviour nextUI) {

		// Focus passes only to a target that is active and enabled; otherwise this menu keeps it.
		if (nextUI.isActiveAndEnabled)
			UIManager.activeUI = nextUI;

	}

	public void Accept() {

		if (UIManager.activeUI != this || UIManager.waiting)
			return;
		
		// The first Accept opens the dialog on the item with No selected. The second Accept closes
		// it and runs AcceptEnd only if Yes was chosen.
		if (itemsData [index].confirmationRequired) {

			if (!confirmation) {

                confirmation = true;
                cd_t.SetParent(items[index].rectTransform);
                cd_t.anchoredPosition3D = Vector3.zero;
                cd_cg.alpha = 1;
                cd_yes = false;
                frame_t.SetParent(cd_t);
                frame_t.localScale = Vector3.one;
                frame_t.SetParent(cd_itemsTransform[0]);

            } else {

				confirmation = false;
                cd_cg.alpha = 0;
                frame_t.SetParent(t);
                frame_t.localScale = Vector3.one;
                frame_t.SetParent(items[index].rectTransform);

                if (cd_yes)
                    AcceptEnd();

			}

		} else {
			
			AcceptEnd();

		}

	}

    void AcceptEnd()
    {

        // Only NextMenu, Toggle, Resolutions and Language items act on accept; Horizontal and
        // Slider items do nothing here.
        if (itemsData[index].type == item_type.NextMenu)
        {
            itemsData[index].methods.Invoke();
            SoundManager.PlaySound(1);
            TitleCamera.glitchMgt = 4;
            HeaderScript.startGlitch = 1;
        }

        if (itemsData[index].type == item_type.Toggle)
        {
            SetFullscreen();
            // The state is flipped after it is applied, so t_state again shows what the next
            // Accept would do.
            itemsData[index].t_state = !itemsData[index].t_state;
            ItemUpdate();
        }

        if (itemsData[index].type == item_type.Resolutions)
            SetNewRes();

        if (itemsData[index].type == item_type.Language)
        {
            PlayerPrefs.SetInt("Language", itemsData[index].h_index);
            // Reloading the active scene makes Start run again and read the new Language value.
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }

    }

    public void Back() {

		if (UIManager.activeUI != this || UIManager.waiting)
			return;

		UIManager.activeUI = UIManager.previousUI;

	}

	public void Next(bool rightDown) {

		// Wraps at both ends; with 3 items, moving down from index 2 gives 0 and moving up from 0
		// gives 2.
		int next = index + ((rightDown) ? 1 : -1);

		if (next < 0) next = items.Length - 1;
		if (next > items.Length - 1) next = 0;

		// Inactive items are skipped by recursing in the same direction; index is still advanced
		// so the next call starts past the hidden item. A menu of one item has nowhere to go and
		// stays put.
		if (index != next && items [next].gameObject.activeInHierarchy) {

			index = next;

			SoundManager.PlaySound (0);

			ItemUpdate ();

		} else if (index != next) {

			index = next;
			Next (rightDown);

		}

	}

    /// <summary>
    /// Changes the value of the selected item. Horizontal items invoke their methods in either
    /// direction.
    /// </summary>
    public void ItemNext(bool right) {

        if (itemsData[index].type == item_type.Horizontal)
            itemsData[index].methods.Invoke();

        if (itemsData[index].type == item_type.Resolutions) {

			// Subtracting -1 means right raises h_index through the resolutions. With 3 entries at
			// h_index 2, right gives 3, which wraps to 0.
			int h = itemsData [index].h_index - ((right) ? -1 : 1);

			if (h < 0) h = itemsData [index].resolutions.Length - 1;

			if (h > itemsData [index].resolutions.Length - 1) h = 0;

			itemsData [index].h_index = h;

			string resolution = itemsData [index].resolutions [ h ].width.ToString () + "x" + itemsData [index].resolutions [ h ].height.ToString ();

			items [index].text = itemsName [index] + " <color=#fc0><" + resolution + "></color>";

		}

		if (itemsData [index].type == item_type.Language) {

			// Unlike resolutions, right lowers h_index here.
			int h = itemsData [index].h_index + ((right) ? -1 : 1);

			// Wraps over Main's language names, so h stays a valid index into languages.
			if (h < 0) h = languages.Length - 1;

			if (h > languages.Length - 1) h = 0;

            itemsData [index].h_index = h;	

			string lang = languages [itemsData [index].h_index].ToUpper ();

			items [index].text = "<color=#fc0><" + lang + "></color>";

		}

	}

    public void ConfirmNext(bool right)
    {
        // Selecting the side that is already chosen does nothing, so the frame is not reparented
        // again.
        if (cd_yes != right)
        {
            cd_yes = right;
            frame_t.SetParent(cd_t);
            frame_t.localScale = Vector3.one;
            frame_t.SetParent(cd_itemsTransform[right ? 1 : 0]);
        }

    }

	public void SliderUpdate(float h) {

		if (itemsData [index].type == item_type.Slider) {

			// h acts as a rate per second of unscaled time: holding 1.0 for half a second adds
			// 0.5, and the result stays within 0..1.
			itemsData [index].s_value = Mathf.Clamp01(itemsData [index].s_value + h * Time.unscaledDeltaTime);

			frame_img.fillAmount = itemsData [index].s_value;

			int s_fixed = Mathf.RoundToInt (itemsData [index].s_value * 100);
			items [index].text = itemsName [index] + " <color=#fc0><" + s_fixed.ToString () + "%></color>";

			// The value is saved under s_name on every change. MusicVolume and GlobalVolume also
			// take effect at once.
			if (itemsData [index].s_name != null) {
				if (itemsData [index].s_name == "MusicVolume")
					MusicBox.musicVolume = itemsData [index].s_value;
				else if (itemsData [index].s_name == "GlobalVolume")
					AudioListener.volume = itemsData [index].s_value;

				PlayerPrefs.SetFloat (itemsData [index].s_name, itemsData [index].s_value);
			}

		}

	}

	void ItemUpdate() {

		for (int i = 0; i < items.Length; i++) {
			
			// The selected item shows the resolution chosen by h_index, while the others show the
			// current screen size. h_index must stay within Screen.resolutions.
			if (itemsData [i].type == item_type.Resolutions) {

				itemsData[i].resolutions = Screen.resolutions;

				if (itemsData [i].resolutions.Length > 0)
				{
					string _res = itemsData[i].resolutions[itemsData[i].h_index].width.ToString() + "x" + itemsData[i].resolutions[itemsData[i].h_index].height.ToString();

					if (i == index)
						items[i].text = itemsName[i] + " <color=#fc0><" + _res + "></color>";
					else
						items[i].text = itemsName[i] + " " + Screen.width + "x" + Screen.height;
				}

			}

			if (itemsData [i].type == item_type.Language && languages.Length > 0) {

				string lang = languages [itemsData[i].h_index].ToUpper ();

				if (i == index)
					items [i].text = "<color=#fc0><" + lang + "></color>";
				else
					items [i].text = currentLang;

			}

			if (itemsData [i].type == item_type.Toggle) {
				if (i == index)
					items [i].text = itemsName [i] + (itemsData [i].t_state ? " <color=#fc0>ON</color>" : " <color=#fc0>OFF</color>");
				else
					items [i].text = itemsName [i] + (itemsData [i].t_state ? " ON" : " OFF");
			}

			if (itemsData [i].type == item_type.Slider) {
				
				// s_value is reloaded from PlayerPrefs, which is consistent because SliderUpdate
				// saves every change there.
				itemsData [i].s_value = PlayerPrefs.GetFloat (itemsData [i].s_name);

				int s_fixed = Mathf.RoundToInt(itemsData [i].s_value * 100);

				if (i == index)
					items [i].text = itemsName [i] + " <color=#fc0><" + s_fixed.ToString() + "%></color>";
				else
					items [i].text = itemsName [i] + " " + s_fixed.ToString() + "%";
			}



			if (i == index) {

				items [i].color = style.colorSelected;
				items [i].fontSize = style.fontSizeSelected;

                // The frame always belongs to the selected item, so FrameRectUpdate's zero local
                // position centres it there.
                frame_t.SetParent(items[i].rectTransform);
				frame_t.localScale = Vector3.one;

				// On a Slider item the frame becomes a bar filled to s_value, filling along the
				// same axis that adjusts it.
				if (itemsData [i].type == item_type.Slider) {

					frame_img.type = Image.Type.Filled;

					if (type == menu_types.Vertical)
						frame_img.fillMethod = Image.FillMethod.Horizontal;

					if (type == menu_types.Horizontal)
						frame_img.fillMethod = Image.FillMethod.Vertical;

					frame_img.fillAmount = itemsData [i].s_value;

				} else {

					frame_img.type = Image.Type.Tiled;

				}

			} else {

				items [i].color = style.colorDefault;
				items [i].fontSize = style.fontSizeDefault;

			}

		}

	}

	IEnumerator SliderMode() {

		while (UIManager.activeUI == this && itemsData[index].type == item_type.Slider) {

			if (type == menu_types.Vertical && Mathf.Abs(UIManager.h) > .75f)
				SliderUpdate(UIManager.h);

			if (type == menu_types.Horizontal && Mathf.Abs(UIManager.v) > .75f)
				SliderUpdate(UIManager.v);

			Debug.DrawRay(Vector2.zero, Vector2.up * 10, Color.red);

			yield return null;

		}

	}

	/// <summary>
	/// Runs for the component's lifetime. Because the frame's anchors stretch, a sizeDelta of
	/// (16,0) makes it 16 wider than the item, 8 on each side; (16,16) adds height around a dialog
	/// label.
	/// </summary>
	IEnumerator FrameRectUpdate() {
        
        while (true) {

			if(!confirmation) {
				
				// Lerping by unscaledDeltaTime*32 closes about half the gap per frame at 60 fps,
				// independent of time scale.
				frame_t.localPosition = Vector3.Lerp(frame_t.localPosition, new Vector3(0, 0, 0), Time.unscaledDeltaTime * 32);
                frame_t.sizeDelta = Vector2.Lerp(frame_t.sizeDelta, new Vector2(16, 0), Time.unscaledDeltaTime * 16);

			} else {
				
				frame_t.localPosition = Vector3.Lerp(frame_t.localPosition, new Vector3(0, 0, 0), Time.unscaledDeltaTime * 32);
				frame_t.sizeDelta = Vector2.Lerp(frame_t.sizeDelta, new Vector2(16, 16), Time.unscaledDeltaTime * 16);

			}

			yield return null;

		}

	}

	public void AxisAction(Vector2 dir) {

		if (UIManager.activeUI != this || UIManager.waiting)
			return;

		// In a vertical menu, up and down change the selection and left and right change the
		// value; a horizontal menu swaps the two. While the dialog is open, only left and right
		// act.
		if (!confirmation) {
			
			if (type == menu_types.Vertical) {

				if (dir == Vector2.up) {

					Next (false);

				} else if (dir == Vector2.down) {

					Next (true);

				} else if (dir == Vector2.right) {

					ItemNext (true);

				} else if (dir == Vector2.left) {

					ItemNext (false);

				}

			}

			if (type == menu_types.Horizontal) {
				
				if (dir == Vector2.up) {

					ItemNext (false);

				} else if (dir == Vector2.down) {

					ItemNext (true);

				} else if (dir == Vector2.right) {

					Next (true);

				} else if (dir == Vector2.left) {

					Next (false);

				}

			}

		} else {
			
			if (dir == Vector2.right) {

                ConfirmNext(true);

            } else if (dir == Vector2.left) {
                
                ConfirmNext(false);

			}

		}

	}

}

/// <summary>
/// Holds per-item settings used according to type: resolutions and h_index for Resolutions, h_index
/// for Language, t_state for Toggle, and s_name and s_value for Slider, saved in PlayerPrefs under
/// s_name. A localizationIndex of -1 keeps the label set in the scene.
/// </summary>
[System.Serializable]
public class MenuItemData : PropertyAttribute {
	
	public item_type type;

	public UnityEvent methods;

	public Resolution[] resolutions;
	public int h_index;

	public bool t_state;

	public string s_name;
	public float s_value;

	public bool confirmationRequired = false;
    public int localizationIndex = -1;

}

/// <summary>
/// Holds defaults that ResetStyle restores; at runtime, Start replaces style with UIManager.style.
/// </summary>
[System.Serializable]
public class MenuStyle : PropertyAttribute {

	public int fontSizeDefault = 28;
	public int fontSizeSelected = 64;
	public Color colorDefault = Color.grey;
	public Color colorSelected = Color.white;

}
