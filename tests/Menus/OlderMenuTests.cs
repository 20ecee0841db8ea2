/*
 * Covers the older menu classes: UIManager with Menu and MusicUI, the title's MainMenu, and the
 * pause Menu2. AddMenuScene and AddTitle register build index 1 from code; AddMenuScene, Step and
 * Accept are internal so that MusicTests can reuse them. Facts steer with axes and presses, then
 * check CanvasGroup alpha, the frame's parent, item labels, PlayerPrefs and screen or quit state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;
using static LevelScene;

public class OlderMenuTests : GameTest
{
	static GameObject MusicPrefab()
	{
		GameObject music = StartupTests.MusicBoxPrefab();
		music.GetComponent<MusicBox>().music = Clips("Song", 5, 120f);
		return music;
	}

	/// <summary>
	/// Each item gets its own UnityEvent, with the action as its only listener when one is given.
	/// </summary>
	static MenuItemData Item(item_type type, UnityAction action = null)
	{
		MenuItemData d = new MenuItemData { type = type, methods = new UnityEvent() };
		if (action != null) d.methods.AddListener(action);
		return d;
	}

	/// <summary>
	/// Build index 1: Main, the music box from Resources and a canvas with UIManager, its main menu
	/// (volume slider, full screen, resolution, language, music, quit with yes/no, a hidden item) and the music menu.
	/// </summary>
	internal static void AddMenuScene()
	{
		// 0.5 is what the slider item shows as 50% when the menu opens.
		PlayerPrefs.SetFloat("MusicVolume", 0.5f);
		MusicPrefab();
		// Every track card needs a Label Text and a Slider Image child.
		GameObject card = StartupTests.Prefab("Card");
		Child<Text>("Label", card.transform);
		Child<Image>("Slider", card.transform);
		SceneManager.AddScene(1, "Menu", () =>
		{
			Obj("Main").AddComponent<Main>();
			Obj("CheckMusicBox").AddComponent<CheckMusicBox>();
			UIManager ui = Obj("Canvas").AddComponent<UIManager>();
			ui.defaultStyle = new MenuStyle();
			MusicUI music = Child<MusicUI>("Music", ui.transform);
			music.cg = music.gameObject.AddComponent<CanvasGroup>();
			music.cardPrefab = card;
			music.contentPanel = Obj("Content", music.transform).transform;
			music.copyrightText = Child<Text>("Copyright", music.contentPanel);
			music.copyright = music.copyrightText.transform;

			Menu m = Child<Menu>("Main", ui.transform);
			m.t = m.gameObject.AddComponent<RectTransform>();
			m.cg = m.gameObject.AddComponent<CanvasGroup>();
			m.CreateFrame(); // the frame and yes/no dialog that the editor's Setup makes
			m.CreateComfirmDialog();
			// Item indices: 0 slider on MusicVolume, 1 full-screen toggle, 2 resolutions, 3
			// language, 4 music menu, 5 quit with confirmation, 6 an inactive Default item.
			MenuItemData volume = Item(item_type.Slider), quit = Item(item_type.NextMenu, ui.Quit);
			volume.s_name = "MusicVolume";
			quit.confirmationRequired = true;
			m.itemsData = new[] { volume, Item(item_type.Toggle), Item(item_type.Resolutions), Item(item_type.Language),
				Item(item_type.NextMenu, () => ui.NextUI(music)), quit, Item(item_type.Default) };
			m.items = new Text[m.itemsData.Length];
			m.itemsName = new string[m.items.Length];
			for (int i = 0; i < m.items.Length; i++) m.itemsName[i] = (m.items[i] = Child<Text>("Item" + i, m.transform)).text = "Item" + i;
			m.items[6].gameObject.SetActive(false);
			ui.startUI = m;
		});
	}

	internal static void Step(string axis, float value, int times = 1)
	{
		// Each repetition holds and then releases the axis for one frame each, so times counts
		// separate steps.
		for (int i = 0; i < times; i++)
		{
			Input.SetAxis(axis, value);
			Engine.Frame();
			Input.SetAxis(axis, 0f);
			Engine.Frame();
		}
	}

	internal static void Accept()
	{
		Press("Action");
		// Half a second lets the alpha changes and menu switches after an accept finish before
		// assertions.
		Engine.Run(0.5f);
	}

	[Fact]
	public void EscapeOpensTheMenuWhoseSliderSetsTheVolumeAndWhoseItemOpensTheMusicMenu()
	{
		AddMenuScene();
		Load(1);
		Menu m = (Menu)UIManager.activeUI;
		Assert.Equal(0f, m.cg.alpha);
		Press("Escape");
		Engine.Run(0.5f);
		Assert.Equal(1f, m.cg.alpha);
		Assert.Equal("No", m.cd_items[0].text);
		Assert.Equal("Item0 <color=#fc0><50%></color>", m.items[0].text);

		// Holding right for 0.25 s raises MusicVolume from 0.5 to about 0.75, and
		// MusicBox.musicVolume matches it.
		Input.SetAxis("Horizontal", 1f);
		Engine.Run(0.25f);
		Input.SetAxis("Horizontal", 0f);
		Engine.Frame();
		Assert.InRange(PlayerPrefs.GetFloat("MusicVolume"), 0.72f, 0.78f);
		Assert.Equal(PlayerPrefs.GetFloat("MusicVolume"), MusicBox.musicVolume);

		// Up from item 0 wraps to quit (5), skipping the inactive item 6, so two steps end on item
		// 4.
		Step("Vertical", 1f, 2);
		Assert.Same(m.items[4].transform, m.frame_t.parent);
		Accept();
		MusicUI music = (MusicUI)UIManager.activeUI;
		Assert.Equal(1f, music.cg.alpha);
		Assert.Equal("<size=24>Music by</size>\n<color=white>Kestrel Vane</color>", music.copyrightText.text);

		// Escape from the music menu returns to the same Menu instance, visible again.
		Press("Escape");
		Engine.Run(0.5f);
		Assert.Same(m, UIManager.activeUI);
		Assert.Equal(1f, m.cg.alpha);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void OneItemMenuStaysOnItsItem()
	{
		AddMenuScene();
		Load(1);
		Menu m = (Menu)UIManager.activeUI;
		// With a single item, a step keeps the frame on it.
		m.items = new[] { m.items[0] };
		Press("Escape");
		Engine.Run(0.5f);
		Step("Vertical", 1f);
		Assert.Same(m.items[0].transform, m.frame_t.parent);
	}

	[Fact]
	public void ToggleResolutionAndQuitOnYesOnlyAndLanguageReloads()
	{
		AddMenuScene();
		Load(1);
		Menu m = (Menu)UIManager.activeUI;
		Press("Escape");
		Engine.Run(0.5f);
		Step("Vertical", -1f);
		// The toggle reads ON before and OFF after Accept, which also sets full screen and hides
		// the cursor.
		Assert.Equal("Item1 <color=#fc0>ON</color>", m.items[1].text);
		Accept();
		Assert.True(Screen.fullScreen);
		Assert.False(Cursor.visible);
		Assert.Equal("Item1 <color=#fc0>OFF</color>", m.items[1].text);

		Step("Vertical", -1f);
		// One step right shows 800x600, two steps left from there show 1920x1080, and Accept
		// applies it.
		Step("Horizontal", 1f);
		Assert.Equal("Item2 <color=#fc0><800x600></color>", m.items[2].text);
		Step("Horizontal", -1f, 2);
		Assert.Equal("Item2 <color=#fc0><1920x1080></color>", m.items[2].text);
		Accept();
		Assert.Equal(1920, Screen.width);

		// Three steps down reach quit; Accept opens the dialog on No, and Accept on No closes it,
		// puts the frame back on item 5 and quits nothing.
		Step("Vertical", -1f, 3);
		Accept();
		Assert.Equal(1f, m.cd_cg.alpha);
		Assert.Same(m.cd_itemsTransform[0], m.frame_t.parent);
		Accept();
		Assert.Equal(0f, m.cd_cg.alpha);
		Assert.Same(m.items[5].transform, m.frame_t.parent);
		Assert.False(Application.quitRequested);

		// Accept on DEUTSCH stores index 2 and reloads, destroying this Menu; the new one shows
		// the language without the value colour and a different Yes label.
		Step("Vertical", 1f, 2);
		Step("Horizontal", -1f, 2);
		Assert.Equal("<color=#fc0><DEUTSCH></color>", m.items[3].text);
		Accept();
		Assert.False(m);
		m = (Menu)UIManager.activeUI;
		Assert.Equal(2, PlayerPrefs.GetInt("Language"));
		Assert.Equal("DEUTSCH", m.items[3].text);
		Assert.Equal("Ja", m.cd_items[1].text);
		// On the reopened menu one step up from item 0 reaches quit, and only Yes, one step right
		// in the dialog, requests quitting.
		Press("Escape");
		Engine.Run(0.5f);
		Step("Vertical", 1f);
		Accept();
		Step("Horizontal", 1f);
		Assert.Same(m.cd_itemsTransform[1], m.frame_t.parent);
		Accept();
		Assert.True(Application.quitRequested);
	}

	/// <summary>Build index 1: the older title, its camera in a box with the seven letters, MainMenu's four buttons and Fenvotor_API.</summary>
	static void AddTitle()
	{
		GameObject musicPrefab = MusicPrefab();
		SceneManager.AddScene(1, "Title", () =>
		{
			Transform box = Obj("Box").transform;
			Camera cam = Child<Camera>("Camera", box);
			cam.tag = "MainCamera";
			Title title = cam.gameObject.AddComponent<Title>();
			title.music_obj = musicPrefab;
			title.glitch = cam.gameObject.AddComponent<GlitchEffect>();
			title.new_glitch = cam.gameObject.AddComponent<AnalogGlitch>();
			title.ps = cam.gameObject.AddComponent<ParticleSystem>();
			title.title_mat = new Material((Shader)null);
			// Seven letter objects and seven standby meshes are assigned into Title's arrays.
			for (int i = 0; i < 7; i++)
			{
				title.l_obj[i] = Child<MeshFilter>("Letter" + i, box).gameObject;
				title.standby[i] = new Mesh();
			}
			MainMenu menu = title.menu = Obj("Menu").AddComponent<MainMenu>();
			menu.gameObject.AddComponent<RectTransform>();
			menu.gameObject.AddComponent<CanvasGroup>();
			menu.btn = new RectTransform[4];
			for (int i = 0; i < 4; i++) menu.btn[i] = Child<Text>("Button" + i, menu.transform).rectTransform;
			menu.frame = Child<Image>("Frame", menu.transform).rectTransform;
			menu.tip = Child<Text>("Tip", menu.transform);
			menu.title_script = title;
			menu.greenlight_page = "https://example.org/greenlight";
			Obj("Fenvotor_API").AddComponent<Fenvotor_API>().title = title;
		});
		// Build index 2 exists with no content, so starting the game has a scene to reach.
		SceneManager.AddScene(2, "Level_1-1", null);
	}

	[Fact]
	public void TitleAgainFadesInTheMainMenuWhoseFirstButtonStartsTheGame()
	{
		AddTitle();
		// Loading the title twice shows that the music box from the first load is still present
		// and playing.
		Load(1, 1f);
		MusicBox music = MusicBox.instance;
		Load(1, 2f);
		Assert.True(music && music.a.isPlaying);
		MainMenu menu = Object.FindObjectsOfType<MainMenu>()[0];
		Assert.Equal(1f, menu.GetComponent<CanvasGroup>().alpha);
		Assert.Same(menu.btn[0], menu.frame.parent);

		// One step down moves the frame to button 1, the P key brings it back to button 0, and
		// Action there loads build index 2.
		Step("Vertical", -1f);
		Assert.Same(menu.btn[1], menu.frame.parent);
		Press(KeyCode.P);
		Assert.Same(menu.btn[0], menu.frame.parent);
		Press("Action");
		Engine.Run(2f);
		Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void MainMenuKeepsFullVolumeOnFirstLaunch()
	{
		// A bare MainMenu with no stored volume leaves AudioListener.volume at 1.
		MainMenu menu = Obj("Menu").AddComponent<MainMenu>();
		menu.gameObject.AddComponent<CanvasGroup>();
		menu.btn = new RectTransform[0];
		menu.frame = Child<Image>("Frame", menu.transform).rectTransform;
		Engine.Frame();
		Assert.Equal(1f, AudioListener.volume);
	}

	[Fact]
	public void PauseMenuTwoSetsTheVolumeOnItsThirdRowAndGoesToTheTitleFromItsLast()
	{
		SceneManager.AddScene(LevelScene.Index, "Level_1-1", () =>
		{
			Build();
			// Pause is allowed on this level's index, which lets Escape open Menu2.
			GameObject.Find("GameManagerAndUI").GetComponent<Reset_GameManager>().pauseAllowedOnLevels = new[] { LevelScene.Index };
			UIM uim = Obj("UIM").AddComponent<UIM>();
			uim.c_obj = Obj("Canvas", uim.transform);
			uim.c = uim.c_obj.AddComponent<Canvas>();
			Menu2 m = Child<Menu2>("Menu2", uim.c_obj.transform);
			m.t = m.gameObject.AddComponent<RectTransform>();
			m.cg = m.gameObject.AddComponent<CanvasGroup>();
			m.btn = new RectTransform[4];
			for (int i = 0; i < 4; i++) m.btn[i] = Child<Text>("Button" + i, m.transform).rectTransform;
			m.frame = Child<Image>("Frame", m.transform).rectTransform;
			uim.menus = new MonoBehaviour[] { m };
		});
		Load(LevelScene.Index, 1f);
		Menu2 menu = (Menu2)Object.FindObjectsOfType<UIM>()[0].menus[0];
		Press("Escape");
		Engine.Run(0.5f);
		// Two steps down reach the third button, where holding left for 0.25 s lowers the volume
		// from 1 to about 0.75, mirrored by the frame's fill.
		Step("Vertical", -1f, 2);
		Image frame = menu.frame.GetComponent<Image>();
		Input.SetAxis("Horizontal", -1f);
		Engine.Run(0.25f);
		Input.SetAxis("Horizontal", 0f);
		Assert.InRange(AudioListener.volume, 0.72f, 0.78f);
		Assert.Equal(AudioListener.volume, frame.fillAmount);
		// After Accept the menu stays shown; the last button stores the volume under Audio_Volume
		// and heads through loading scene 0 toward index 1.
		Accept();
		Assert.Equal(1f, menu.cg.alpha);
		Step("Vertical", -1f);
		Assert.Same(menu.btn[3], menu.frame.parent);
		Press("Action");
		Engine.Run(2f);
		Assert.Equal(AudioListener.volume, PlayerPrefs.GetFloat("Audio_Volume"));
		Assert.Equal(1, LoadingScreenManager.sceneToLoad);
		Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
	}
}
