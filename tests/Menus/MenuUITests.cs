/*
 * Drives the menu system of a title scene built in code. Scenes registers the loading scene 0 and
 * the title at build index 1, and the title's build callback creates the frame, the yes/no box and
 * both menus and stores the menus in static fields. Each fact then moves through the menus with
 * Step, Press and Click and checks labels, colours, the frame's parent, PlayerPrefs and screen or
 * audio state. The callback runs again on every reload, so after a language or quality change the
 * fields hold the fresh menus. The last fact covers MenuItem_Touch items in a scene of their own.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;
using static LevelScene;
using Type = ItemTouch.itemType;

public class MenuUITests : GameTest
{
	/// <summary>
	/// Set only by the title's build callback, so these are valid only after Scenes has loaded
	/// index 1.
	/// </summary>
	static Reset_MenuUI main, settings;

	static Reset_MenuUI Menu(string name, params (string name, Type type, string key)[] entries)
	{
		Reset_MenuUI menu = Obj(name).AddComponent<Reset_MenuUI>();
		// One UnityEvent instance serves as both onEnable and onDisable.
		menu.onEnable = menu.onDisable = new UnityEvent();
		menu.items = new ItemTouch[entries.Length];
		for (int i = 0; i < entries.Length; i++)
		{
			Text text = Child<Text>(entries[i].name, menu.transform);
			// The item's transform is its Text's RectTransform; the facts compare it with the
			// frame's parent and deactivate it to hide an item.
			menu.items[i] = new ItemTouch { name = entries[i].name, nameOnStart = "", type = entries[i].type, keyName = entries[i].key, itemText = text, itemTransform = text.rectTransform, itemAction = new UnityEvent() };
		}
		return menu;
	}

	/// <summary>The title (1) with its frame, yes/no box, input helper, main menu and settings; the loading scene (0).</summary>
	static void Scenes()
	{
		StartupTests.AddLoadingScene();
		StartupTests.Prefab("GlobalGameManager").AddComponent<GlobalGameManager>();
		SceneManager.AddScene(1, "Title", () =>
		{
			Obj("Frame").AddComponent<Image>().gameObject.AddComponent<UIFrame>();
			UIConfirmation box = Obj("Confirmation").AddComponent<RectTransform>().gameObject.AddComponent<UIConfirmation>();
			// Index 0 is No and index 1 is Yes, so the box opens on No and one step right reaches
			// Yes.
			box.items = new[] { Child<Text>("No", box.transform), Child<Text>("Yes", box.transform) };
			Obj("Main").AddComponent<Main>();
			Obj("CheckManagers").AddComponent<CheckManagers>();
			Obj("Camera").AddComponent<AnalogGlitch>();
			Obj("Input").AddComponent<Reset_InputHelper>();
			main = Menu("MainMenu", ("Play", Type.Button, ""), ("Continue", Type.Button, ""), ("Settings", Type.Button, ""), ("Reset", Type.Button, ""), ("Quit", Type.Button, ""));
			// Continue is inactive, so one step down from Play lands on Settings at index 2.
			main.items[1].itemTransform.gameObject.SetActive(false);
			main.items[3].confirm = true;
			main.items[3].itemAction.AddListener(main.ResetGameSaves);
			main.items[4].itemAction.AddListener(main.Quit);
			// Indices used below: 0 Glitch, 1 Full screen, 2 VSync, 3 Music, 4 Volume, 5 Language,
			// 6 Quality, 7 Resolution, 8 Name; the third value is the key each item works with.
			settings = Menu("Settings", ("Glitch", Type.Toggle, "Glitch"), ("Full screen", Type.Toggle, "fullScreen"), ("VSync", Type.Toggle, "vSyncCount"),
				("Music", Type.Slider, "MusicVolume"), ("Volume", Type.Slider, "GlobalVolume"), ("Language", Type.List, "Language"),
				("Quality", Type.List, "Quality"), ("Resolution", Type.List, "SetResolution"), ("Name", Type.Field, "PlayerName"));
			settings.items[5].listItems = Main.languages;
			settings.items[6].listItems = new[] { "Low", "Medium", "High" };
			settings.items[8].field = Child<InputField>("Field", settings.items[8].itemTransform);
			settings.previousMenu = main.gameObject;
			// Settings starts inactive, with main as the menu that Escape returns to.
			settings.gameObject.SetActive(false);
			main.items[2].itemAction.AddListener(() => main.GoTo(settings.gameObject));
		});
		Load(1);
	}

	static void Step(string axis, float value)
	{
		// The axis is held for one frame and released for one, so each call is a single step
		// rather than a held direction.
		Input.SetAxis(axis, value);
		Engine.Frame();
		Input.SetAxis(axis, 0f);
		Engine.Frame();
	}

	static void Click(Reset_MenuUI menu, int item, int times = 1)
	{
		// Selecting an item that is already selected activates it, so a times of 2 flips a toggle
		// or triggers Quit.
		for (int i = 0; i < times; i++) menu.Select(menu.items[item].itemTransform);
		Engine.Frame();
	}

	static int Active => SceneManager.GetActiveScene().buildIndex;

	static string Label(Reset_MenuUI menu, int item) => menu.items[item].itemText.text;

	[Fact]
	public void MenuMovesAcceptsSettingsTogglesAndSlidersAndEscapesBack()
	{
		Scenes();
		// White marks the current item, and Play is current when the title opens.
		Assert.Equal(Color.white, main.items[0].itemText.color);
		Step("Vertical", -1f);
		// The frame is parented to the current item, so its parent identifies the selection.
		Assert.Equal(main.items[2].itemTransform, UIFrame.instance.transform.parent);
		Press("Action");
		Assert.True(settings.gameObject.activeSelf && !main.gameObject.activeSelf);
		Assert.Equal("GLITCH ON", Label(settings, 0));
		Press("Action");
		// Glitch starts ON; one Action turns it OFF, leaving neither the stored value nor the
		// camera effect on.
		Assert.Equal("GLITCH OFF", Label(settings, 0));
		Assert.False(PlayerPrefs.GetFloat("Glitch") > 0f || AnalogGlitch.instance.glitchOn);
		// Three steps down move from Glitch (0) to Music (3); one step left then sets 40% in
		// PlayerPrefs and MusicBox.musicVolume alike.
		for (int i = 0; i < 3; i++) Step("Vertical", -1f);
		Step("Horizontal", -1f);
		Assert.Equal("MUSIC 40%", Label(settings, 3));
		Assert.True(PlayerPrefs.GetFloat("MusicVolume") == 0.4f && MusicBox.musicVolume == 0.4f);
		Press("Escape");
		Assert.True(main.gameObject.activeSelf && !settings.gameObject.activeSelf);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TogglesAndSlidersChangeTheScreenAndTheVolumeWithinBounds()
	{
		Scenes();
		main.GoTo(settings.gameObject);
		// Two Selects on Full screen turn it ON; the same on VSync leaves vSyncCount at 0.
		Click(settings, 1, 2);
		Assert.True(Screen.fullScreen && Label(settings, 1) == "FULL SCREEN ON");
		Click(settings, 2, 2);
		Assert.Equal(0, QualitySettings.vSyncCount);
		Click(settings, 4);
		// Holding right for 1.6 s pushes Volume past its top, and it stops at 100% with
		// AudioListener.volume exactly 1.
		Input.SetAxis("Horizontal", 1f);
		Engine.Run(1.6f);
		Input.SetAxis("Horizontal", 0f);
		Engine.Frame();
		Assert.True(Label(settings, 4) == "VOLUME 100%" && AudioListener.volume == 1f);
	}

	[Fact]
	public void ListsStoreOnAcceptAndLanguageAndQualityReloadTheTitleAndResolutionSetsTheScreen()
	{
		Scenes();
		main.GoTo(settings.gameObject);
		// Resolution shows the current size between arrows; one step right and Action apply the
		// next size, 1366 wide.
		Click(settings, 7);
		Assert.Equal("< 1280X720 >", Label(settings, 7));
		Step("Horizontal", 1f);
		Press("Action");
		Assert.Equal(1366, Screen.width);
		// Action on Quality stores index 0 and reloads through the loading scene, so the active
		// build index is 0 until the 1.2 s run brings the title back.
		Click(settings, 6);
		Step("Horizontal", 1f);
		Assert.Equal("< LOW >", Label(settings, 6));
		Press("Action");
		Assert.Equal(0, PlayerPrefs.GetInt("Quality"));
		Assert.Equal(0, Active);
		Engine.Run(1.2f);

		// main now holds the reloaded title's menu.
		main.GoTo(settings.gameObject);
		Click(settings, 5);
		// One step left shows SIMPLE CHINESE, index 5 in Main.languages; Action stores 5 and loads
		// other strings before the title returns.
		Step("Horizontal", -1f);
		Assert.Equal("< SIMPLE CHINESE >", Label(settings, 5));
		Press("Action");
		Assert.True(PlayerPrefs.GetInt("Language") == 5 && Main.strings[10] == "是");
		Engine.Run(1.2f);
		Assert.Equal(1, Active);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ConfirmedResetRunsOnlyOnYesAndWritesTheDefaults()
	{
		Scenes();
		// Stored progress and a time give the reset something to erase.
		PlayerPrefs.SetInt("Progress", 9);
		PlayerPrefs.SetFloat("Time0", 3f);
		// Action on Reset opens the box on No, and Action on No closes it without resetting.
		Click(main, 3);
		Press("Action");
		Assert.True(UIConfirmation.instance.gameObject.activeSelf);
		Assert.Equal("No", UIConfirmation.instance.items[0].text);
		Press("Action");
		Assert.False(UIConfirmation.instance.gameObject.activeSelf);
		// The box is reopened and moved to Yes, but Escape cancels it, so Time0 keeps 3.
		Press("Action");
		Step("Horizontal", 1f);
		Press("Escape");
		Assert.Equal(3f, PlayerPrefs.GetFloat("Time0"));
		// Only Action on Yes resets: a frame later Time0 is gone, Quality and Glitch hold 2 and 1,
		// the save file holds a "p" value of 0, and the frame is back on Reset.
		Press("Action");
		Step("Horizontal", 1f);
		Assert.Equal(UIConfirmation.instance.items[1].transform, UIFrame.instance.transform.parent);
		Press("Action");
		Engine.Frame();
		Assert.False(PlayerPrefs.HasKey("Time0"));
		Assert.True(PlayerPrefs.GetInt("Quality") == 2 && PlayerPrefs.GetFloat("Glitch") == 1f);
		Assert.Contains("\"p\":0", System.IO.File.ReadAllText(Application.persistentDataPath + "/SD.dat"));
		Assert.Equal(main.items[3].itemTransform, UIFrame.instance.transform.parent);
		Click(main, 4, 2);
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void TextFieldHoldsTheMenuWhileTypingAndStoresItsText()
	{
		Scenes();
		main.GoTo(settings.gameObject);
		// Action on Name focuses its field, and while it is focused a step up leaves Name current.
		Click(settings, 8);
		Press("Action");
		InputField field = settings.items[8].field;
		Assert.True(field.isFocused);
		Step("Vertical", 1f);
		Assert.Equal(Color.white, settings.items[8].itemText.color);
		field.text = "Ann";
		// Ending the edit stores the text under PlayerName and leaves the field unfocused and not
		// interactable, so the next step up reaches Resolution.
		field.onEndEdit.Invoke(field.text);
		Assert.Equal("Ann", PlayerPrefs.GetString("PlayerName"));
		Assert.False(field.isFocused || field.interactable);
		Step("Vertical", 1f);
		Assert.Equal(Color.white, settings.items[7].itemText.color);
	}

	static MenuItem_Touch TouchItem(string label, MenuItem_Touch.MenuItemType type, string key)
	{
		MenuItem_Touch item = Obj(label).AddComponent<MenuItem_Touch>();
		item.itemText = item.gameObject.AddComponent<Text>();
		item.itemText.text = label;
		item.type = type;
		item.PlayerPrefsSource = key;
		return item;
	}

	[Fact]
	public void TouchItemsChangeOnlyWhenSelectedAndStoreTheirSettings()
	{
		// Quality 2 makes HIGH the list's starting entry; music starts at 50%.
		PlayerPrefs.SetInt("Quality", 2);
		PlayerPrefs.SetFloat("MusicVolume", 0.5f);
		MenuItem_Touch quality = null, music = null, resolution = null, glitch = null;
		SceneManager.AddScene(1, "Settings", () =>
		{
			Obj("Input").AddComponent<Reset_InputHelper>();
			quality = TouchItem("QUALITY", MenuItem_Touch.MenuItemType.List, "Quality");
			quality.items = new[] { "Low", "Medium", "High" };
			music = TouchItem("MUSIC", MenuItem_Touch.MenuItemType.Slider, "MusicVolume");
			resolution = TouchItem("RESOLUTION", MenuItem_Touch.MenuItemType.List, "SetResolution");
			resolution.hidden = true;
			glitch = TouchItem("GLITCH", MenuItem_Touch.MenuItemType.Toggle, "Glitch");
		});
		Load(1);
		// With no Glitch key stored the toggle reads NO, and a step before any item is selected
		// leaves music unchanged.
		Assert.Equal("GLITCH NO", glitch.itemText.text);
		Step("Horizontal", 1f);
		Assert.Equal("MUSIC 50%", music.itemText.text);
		// Selecting three items at once lets one step right change all of them: quality wraps from
		// HIGH to LOW, resolution moves on, and the music slider stores 60% at once.
		quality.Selected();
		music.Selected();
		resolution.Selected();
		Assert.EndsWith("<color=grey>MEDIUM</color> HIGH", quality.itemText.text);
		Step("Horizontal", 1f);
		Assert.StartsWith("LOW ", quality.itemText.text);
		Assert.Equal("< 1366X768 >", resolution.itemText.text);
		Assert.True(music.itemText.text == "MUSIC 60%" && PlayerPrefs.GetFloat("MusicVolume") == 0.6f);
		// Lists store only on Accept: quality writes 0 and resolution sets width 1366, while
		// Accept on the toggle flips it to YES and stores 1.
		quality.Accept();
		resolution.Accept();
		glitch.Accept();
		Assert.True(PlayerPrefs.GetInt("Quality") == 0 && Screen.width == 1366);
		Assert.True(glitch.itemText.text == "GLITCH YES" && PlayerPrefs.GetFloat("Glitch") == 1f);
	}
}
