/*
 * Builds a title scene with a main menu, a level selector over nine folder objects and a loading
 * scene. It drives selection with axis steps, drags, taps and Action presses. Title sets the
 * static selector and folders fields, which the tests read, so they point at the scene built last.
 * Progress, level flags and section bests go into PlayerPrefs before loading, and the selector's
 * texts and folder states are checked against them.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static LevelScene;

public class LevelSelectTests : GameTest
{
	/// <summary>
	/// Build index of the active scene, read when a level is expected to start.
	/// </summary>
	static int Active { get { return SceneManager.GetActiveScene().buildIndex; } }

	static Mobile_LevelSelector selector;
	static FolderScript[] folders;

	static Reset_MenuUI Menu(GameObject g, params UnityAction[] actions)
	{
		// Inactive first, so the menu's Awake and OnEnable wait until something activates it,
		// after its items are filled in.
		g.SetActive(false);
		Reset_MenuUI menu = g.AddComponent<Reset_MenuUI>();
		menu.onEnable = new UnityEvent();
		menu.onDisable = new UnityEvent();
		menu.items = new ItemTouch[actions.Length];
		for (int i = 0; i < actions.Length; i++)
		{
			Text text = Child<Text>("Item" + i, g.transform);
			// Each item gets its own Text child and an action event; every entry is named Play.
			menu.items[i] = new ItemTouch { name = "Play", nameOnStart = "", itemText = text, itemTransform = text.rectTransform, itemAction = new UnityEvent() };
			menu.items[i].itemAction.AddListener(actions[i]);
		}
		return menu;
	}

	// Title scene: camera box, logo, main menu (level select, full speedrun), level select with nine folders.
	static void Title()
	{
		Obj("Main").AddComponent<Main>();
		Obj("InputHelper").AddComponent<Reset_InputHelper>();
		Obj("Swipe").AddComponent<SwipeDetection>();
		Obj("Frame").AddComponent<Image>().gameObject.AddComponent<UIFrame>();

		GameObject box = Obj("CameraBox");
		Camera cam = Child<Camera>("Camera", box.transform);
		cam.transform.localPosition = new Vector3(0f, 0f, -10f);
		cam.tag = "MainCamera";
		cam.orthographicSize = 5f;
		Mobile_TitleCamera title = cam.gameObject.AddComponent<Mobile_TitleCamera>();
		title.cam = cam;
		title.tBox = box.transform;
		title.ps = box.AddComponent<ParticleSystem>();
		title.warning = Child<SimpleSplashScreen>("Warning", box.transform);
		title.warning.cg = title.warning.gameObject.AddComponent<CanvasGroup>();
		title.controls = Child<SimpleSplashScreen>("Controls", box.transform);
		title.controls.cg = title.controls.gameObject.AddComponent<CanvasGroup>();

		TitleCameraBG bg = Obj("Logo").AddComponent<TitleCameraBG>();
		bg.ltrs = new[] { Obj("Letter", bg.transform).transform };
		bg.rend = new[] { bg.ltrs[0].gameObject.AddComponent<MeshRenderer>() };
		bg.aColors = bg.bColors = bg.cColors = new[] { Color.white, Color.black };

		GameObject levelsUI = Obj("LevelsUI");
		// The lambda reads the static selector only when invoked, so the selector can be assigned
		// on the next line.
		Reset_MenuUI levels = Menu(levelsUI, () => selector.LoadLevel());
		selector = levelsUI.AddComponent<Mobile_LevelSelector>();
		selector.levelsUI = levelsUI;
		selector.itemText = levels.items[0].itemText;
		selector.txtSectionName = Child<Text>("Section", levelsUI.transform);
		selector.txtProgress = Child<Text>("Progress", levelsUI.transform);
		selector.txtSectionBest = Child<Text>("Best", levelsUI.transform);
		selector.tLevels = new Transform[9];
		for (int i = 0; i < 9; i++)
		{
			// Folders stand 3 units apart along x, from 0 to 24.
			FolderScript f = Obj("Folder" + i, null, i * 3f).AddComponent<FolderScript>();
			f.gameObject.AddComponent<BoxCollider>();
			f.t = selector.tLevels[i] = f.transform;
			f.mf = Child<MeshFilter>("Mesh", f.t);
			f.tFolder = f.mf.transform;
			f.tLock = Obj("Lock", f.t).transform;
			f.target = Obj("Target", f.t);
			f.keys = Obj("Keys", f.t);
			f.mFolderClosed = new Mesh();
			f.mFolderOpened = new Mesh();
		}
		selector.FindAllFolders();
		// Kept for the tests, which read folder meshes, locks and markers through it.
		folders = selector.folders;

		Reset_MenuUI main = Menu(Obj("MainMenu"), () => { }, () => selector.FullGameSpeedrun());
		// Main item 0 opens the level select and item 1 starts the full-game speedrun; Action in
		// the tests picks item 0.
		main.items[0].itemAction.AddListener(() => main.GoTo(levelsUI));
		title.mainMenu = main.gameObject;
	}

	static void LoadTitle()
	{
		SceneManager.AddScene(0, "Loading", () =>
		{
			LoadingScreenManager l = Obj("Loading").AddComponent<LoadingScreenManager>();
			l.loadingIcon = Child<Image>("Icon", l.transform);
		});
		SceneManager.AddScene(1, "Title", Title);
		// 5 s of load time pass before the first input.
		Load(1, 5f);
	}

	static void Step(string axis, float value)
	{
		Input.SetAxis(axis, value);
		Engine.Frame();
		// One frame held, one released: a single step, not a held repeat.
		Input.SetAxis(axis, 0f);
		Engine.Frame();
	}

	static void Drag(float dx, float dy)
	{
		// Drags start at screen point (640, 360) and move by dx, dy over one frame.
		Input.SetMouse(new Vector3(640f, 360f, 0f));
		Input.SetButton("Mouse0", true);
		Engine.Frame();
		Input.SetMouse(new Vector3(640f + dx, 360f + dy, 0f));
		Engine.Frame();
		Input.SetButton("Mouse0", false);
		Engine.Frame();
	}

	[Fact]
	public void LevelSelectShowsSectionAndStartsOnlyUnlockedLevels()
	{
		PlayerPrefs.SetInt("Progress", 1);
		PlayerPrefs.SetInt("TargetTimeReached_l0", 1);
		PlayerPrefs.SetInt("AllKeysCollected_l0", 1);
		PlayerPrefs.SetInt("TargetTimeReached_l1", 1);
		PlayerPrefs.SetFloat("Speedrun0", 75.5f);
		// An empty scene 3 is enough for level 1-2, since the test only checks that it becomes
		// active.
		SceneManager.AddScene(3, "Level_1-2", null);
		LoadTitle();
		// Opens the level select from the main menu.
		Press("Action");
		Assert.Equal("Section 1", selector.txtSectionName.text);
		Assert.Equal("17%", selector.txtProgress.text);
		// The stored section best of 75.5 s is shown as 75:500.
		Assert.Equal("75:500", selector.txtSectionBest.text);
		// Progress 1 selects level 1-2 first, and disabling then enabling the selector keeps that
		// choice.
		Assert.Equal("PLAY 1-2", selector.itemText.text);
		selector.enabled = false;
		selector.enabled = true;
		Assert.Equal("PLAY 1-2", selector.itemText.text);
		Engine.Run(2f);
		Assert.Same(folders[1].mFolderOpened, folders[1].mf.sharedMesh);
		// Level 1-2 has its target-time flag but not its keys flag, so the target shows and the
		// keys stay hidden.
		Assert.True(folders[1].target.activeSelf && !folders[1].keys.activeSelf);
		// Level 1-3 is past the progress, and its lock sits forward at z = -0.1.
		Assert.Equal(new Vector3(0, 0, -0.1f), folders[2].tLock.localPosition);

		Step("Horizontal", 1f);
		Assert.Equal("PLAY 1-3", selector.itemText.text);
		// Action on the locked 1-3 leaves the level select open; stepping back to 1-2 and pressing
		// Action loads scene 3.
		Press("Action");
		Engine.Run(1f);
		Assert.True(selector.levelsUI.activeSelf);
		Step("Horizontal", -1f);
		Press("Action");
		Engine.Run(2f);
		Assert.Equal(3, Active);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void SectionStepsSwipesAndTapsMoveAndWrap()
	{
		PlayerPrefs.SetInt("Progress", 10);
		LoadTitle();
		Press("Action");
		// Progress 10 is one full section of nine plus 1, so 2-2 is selected.
		Assert.Equal("PLAY 2-2", selector.itemText.text);
		// Vertical up moves to the next section at the same level; section 3 is beyond the
		// progress, so its first folder shows a lock.
		Step("Vertical", 1f);
		Assert.Equal("PLAY 3-2", selector.itemText.text);
		Assert.Equal(new Vector3(0, 0, -0.1f), folders[0].tLock.localPosition);
		Step("Vertical", -1f);
		Step("Vertical", -1f);
		Step("Vertical", -1f);
		// From 3-2, three steps down pass sections 2 and 1 and wrap to section 6, landing on 6-9.
		Assert.Equal("PLAY 6-9", selector.itemText.text);

		// A left drag moves from 6-9 round to 1-1.
		Drag(-200f, 0f);
		Assert.Equal("PLAY 1-1", selector.itemText.text);
		Drag(0f, 200f);
		Engine.Run(2f);
		// A tap: the scene's pointer event calls Select with the pointer over a folder.
		Input.SetMouse(Camera.main.WorldToScreenPoint(folders[3].transform.position));
		// Tapping folder 3 after the upward drag leaves 1-2 selected, and a second tap on folder 1
		// keeps it.
		selector.Select();
		Assert.Equal("PLAY 1-2", selector.itemText.text);
		Engine.Run(2f);
		Input.SetMouse(Camera.main.WorldToScreenPoint(folders[1].transform.position));
		selector.Select();
		Assert.Equal("PLAY 1-2", selector.itemText.text);
		Assert.Empty(Debug.errors);
	}
}
