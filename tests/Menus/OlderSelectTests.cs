/*
 * Exercises several older level and file selectors, each built in code at build index 1 by Scene,
 * which registers and loads it. Ui adds a component to a new Image child so that it has a
 * RectTransform. Step here holds an axis for one frame and then waits, 0.5 s by default, for
 * movement to settle. Facts check labels, lock objects, layout heights, positions and the active
 * build index.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static LevelScene;

public class OlderSelectTests : GameTest
{
	static int Active { get { return SceneManager.GetActiveScene().buildIndex; } }

	static T Ui<T>(string name, Transform parent) where T : Component
	{
		return Child<Image>(name, parent).gameObject.AddComponent<T>();
	}

	static void Step(string axis, float value, float seconds = 0.5f)
	{
		Input.SetAxis(axis, value);
		Engine.Frame();
		Input.SetAxis(axis, 0f);
		Engine.Run(seconds);
	}

	static void Scene(int index, System.Action build)
	{
		SceneManager.AddScene(index, "Scene" + index, build);
		Load(index);
	}

	// LevelsScript's camera over sections of nine folders, and its menu (level, section speedrun, back).
	static LevelsMenuScript Strip(int sections)
	{
		Obj("EndPoint", null, 200f);
		Camera cam = Child<Camera>("Camera", Obj("Rig").transform);
		LevelsScript ls = cam.gameObject.AddComponent<LevelsScript>();
		// All sections * 9 levels count as available; five sections give 45.
		ls.maxAvailableLevels = sections * 9;
		ls.sections = new Transform[sections];
		for (int s = 0; s < sections; s++)
		{
			ls.sections[s] = Obj("Section" + s).transform;
			for (int i = 0; i < 9; i++) Child<MeshFilter>("Level", ls.sections[s], (s * 9 + i) * 2f);
		}
		ls.lock_obj = Obj("Lock");
		ls.t_menu = Obj("MenuAnchor").transform;
		ls.new_glitch = cam.gameObject.AddComponent<AnalogGlitch>();
		ls.glitch_mat = new Material((Shader)null);
		ls.levels_mat = new Material((Shader)null);
		ls.folder_meshes = new[] { new Mesh(), new Mesh() };
		ls.section_colors = new Color[0];

		LevelsMenuScript menu = Ui<LevelsMenuScript>("Menu", null);
		menu.gameObject.AddComponent<CanvasGroup>();
		menu.levels_script = ls;
		ls.menu = menu;
		menu.section_label = Ui<Text>("Section", null);
		menu.level_label = Ui<Text>("Level", null);
		menu.time_label = Ui<Text>("Time", null);
		menu.bonus_label = Ui<Text>("Bonus", null);
		menu.btn = new RectTransform[3];
		for (int i = 0; i < 3; i++) menu.btn[i] = Child<Text>("Button" + i, menu.transform).rectTransform;
		menu.frame = Child<Image>("Frame", menu.transform).rectTransform;
		menu.onDisable = new UnityEvent();
		return menu;
	}

	[Fact]
	public void LevelStripWrapsLocksLateLevelsAndStartsTheChosenOne()
	{
		// A time and bonus for key index 1 and a section 5 speedrun time feed the labels.
		PlayerPrefs.SetFloat("MyTime1", 65.5f);
		PlayerPrefs.SetInt("MyBonus1", 1);
		PlayerPrefs.SetFloat("SSRR4", 75.25f);
		LevelsMenuScript menu = null;
		SceneManager.AddScene(3, "Level_1-2", null);
		Scene(1, () => menu = Strip(5));
		Engine.Run(1.5f);
		// One step left from the first level wraps to #45, which shows its lock and the stored
		// 75.25 s as 01:15:250.
		Step("Horizontal", -1f, 1.5f);
		Assert.Equal("#45", menu.level_label.text);
		Assert.Equal("<color=grey>SECTION 5 SPEEDRUN</color> 01:15:250", menu.section_label.text);
		Assert.True(menu.levels_script.lock_obj.activeSelf);
		// At #1 the lock hides; #2 reads key index 1, showing 65.5 s as 01:05:500 and the bonus as
		// collected.
		Step("Horizontal", 1f, 1.5f);
		Assert.False(menu.levels_script.lock_obj.activeSelf);
		Step("Horizontal", 1f);
		Assert.Equal("#2", menu.level_label.text);
		Assert.Equal("01:05:500", menu.time_label.text);
		Assert.Equal("COLLECTED", menu.bonus_label.text);
		// Starting #2 loads build index 3, one above its number.
		Press("Action");
		Engine.Run(2f);
		Assert.Equal(3, Active);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void LevelStripMenuStartsSectionSpeedrun()
	{
		Scene(1, () => Strip(1));
		Engine.Run(1.5f);
		Assert.Equal(1f, AudioListener.volume);
		// The second button starts the section speedrun, setting SpeedrunScript.index to 9 and
		// loading build index 2.
		Step("Vertical", -1f);
		Press("Action");
		Engine.Run(2f);
		Assert.Equal(9, SpeedrunScript.index);
		Assert.Equal(2, Active);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TitleLevelListStepsRefusesLockedAndStartsLevel()
	{
		PlayerPrefs.SetInt("Progress", 2);
		PlayerPrefs.SetFloat("Time2", 65.5f);
		PlayerPrefs.SetInt("Rhombs2", 1);
		GameManager.progress = 2; // as IntroScript reads it at start-up
		LevelSelection ls = null;
		SceneManager.AddScene(2, "Level_1-1", null);
		Scene(1, () =>
		{
			Obj("Main").AddComponent<Main>();
			ls = Ui<LevelSelection>("LevelSelection", null);
			ls.cg = ls.gameObject.AddComponent<CanvasGroup>();
			ls.levelLabel = Ui<Text>("Level", ls.transform);
			ls.sectionLabel = Ui<Text>("Section", ls.transform);
			ls.timeLabel = Ui<Text>("Time", ls.transform);
			ls.timeLabel2 = Ui<Text>("TimeCaption", ls.transform);
			ls.rhombsLabel = Ui<Text>("Keys", ls.transform);
			ls.rhombsLabel2 = Ui<Text>("KeysCaption", ls.transform);
			ls.mmt = Ui<MainMenuTip>("Tip", ls.transform);
			ls.mmt.tipText = ls.mmt.gameObject.AddComponent<Text>();
			ls.titleCamera = Child<SectionScript>("TitleCamera", null, 0f, 5f);
			ls.titleCamera.levels = new Transform[18];
			for (int i = 0; i < 18; i++) ls.titleCamera.levels[i] = Obj("Level" + i, null, i * 2f).transform;
			Obj("UI").AddComponent<UIManager>().startUI = ls;
		});
		// Progress 2 opens the list on Level 3, with its time as 65:500 and the camera within 5
		// degrees of levels[2].
		Press("Escape");
		Engine.Run(2f);
		Assert.Equal("Level 3", ls.levelLabel.text);
		Assert.Equal("<color=yellow>↑/↓</color> Section 1", ls.sectionLabel.text);
		Assert.Equal("65:500", ls.timeLabel.text);
		Assert.Equal("collected", ls.rhombsLabel.text);
		Transform cam = ls.titleCamera.transform;
		Assert.True(Vector3.Angle(cam.forward, ls.titleCamera.levels[2].position - cam.position) < 5f);

		// Level 4 has no record; vertical steps then switch sections to Level 10 and back to Level
		// 1, which loads build index 2.
		Step("Horizontal", 1f);
		Assert.Equal("no record", ls.timeLabel.text);
		Press("Action");
		Step("Vertical", 1f);
		Assert.Equal("Level 10", ls.levelLabel.text);
		Step("Vertical", -1f);
		Assert.Equal("Level 1", ls.levelLabel.text);
		Press("Action");
		Engine.Run(3f);
		Assert.Equal(2, Active);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void SlidingMenuLevelListLocksAboveProgressAndStartsLevel()
	{
		// PP 1 unlocks levels 0 and 1, shown as 2/9.
		PlayerPrefs.SetInt("PP", 1);
		MainMenuScript mm = null;
		LevelSelectionScript sel = null;
		SceneManager.AddScene(2, "Level_1-2", null);
		Scene(1, () =>
		{
			Camera cam = Obj("Camera", null, 10f).AddComponent<Camera>();
			cam.tag = "MainCamera";
			mm = cam.gameObject.AddComponent<MainMenuScript>();
			mm.label = Ui<Text>("Label", null);
			mm.sub_menus = new Transform[3];
			for (int i = 0; i < 2; i++)
			{
				mm.sub_menus[i] = Obj("Menu" + i, null, i * 10f).AddComponent<LogoScript>().transform;
				Obj("Part", mm.sub_menus[i]);
			}
			sel = Obj("Levels", null, 20f).AddComponent<LevelSelectionScript>();
			sel.info = Ui<Text>("Info", null);
			mm.sub_menus[2] = sel.transform;
			Transform section = Obj("EASY", sel.transform).transform;
			for (int i = 0; i < 9; i++)
			{
				MeshRenderer mesh = Child<MeshRenderer>("Mesh", Obj("Level" + i, section, i).AddComponent<LevelScript>().transform);
				mesh.sharedMaterials = new[] { new Material((Shader)null), new Material((Shader)null) };
				Obj("Lock", mesh.transform);
			}
		});
		Engine.Run(1.5f);
		// Holding H right for 2 s slides to the level list, on level #0.
		Step("H", 1f, 2f);
		Assert.Equal("LEVEL_#0\nZ-start", mm.label.text);
		Assert.Equal("0_DIFFICULTY_<color=white>EASY</color>\nPROGRESS_<color=white>2/9</color>", sel.info.text);
		// Level 2 is locked, so Action keeps build index 1; level 1 then loads build index 2.
		Step("V", 1f);
		Step("V", 1f);
		Assert.Equal("LEVEL_#2\n!_locked", mm.label.text);
		Assert.True(sel.levels[2].transform.Find("Mesh/Lock").gameObject.activeSelf);
		Press("Action");
		Engine.Run(1f);
		Assert.Equal(1, Active);
		Step("V", -1f);
		Assert.Equal("LEVEL_#1\nZ-start", mm.label.text);
		Press("Action");
		Engine.Run(1f);
		Assert.Equal(2, Active);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void BoxSelectorWrapsAndLoadsOnlyBuiltScenes()
	{
		LevelBoxScript[] boxes = new LevelBoxScript[3];
		SceneManager.AddScene(3, "Level_3", null);
		Scene(1, () =>
		{
			BoxSelectorScript bs = Obj("Boxes").AddComponent<BoxSelectorScript>();
			bs.boxs = new Transform[3];
			for (int i = 0; i < 3; i++)
			{
				boxes[i] = Ui<LevelBoxScript>("Box" + i, bs.transform);
				boxes[i].gameObject.AddComponent<LayoutElement>();
				boxes[i].gameObject.AddComponent<CanvasGroup>();
				bs.boxs[i] = boxes[i].transform;
			}
		});
		// Down enlarges box 1 to 80; its Fire1 has no scene, since build index 2 is not
		// registered.
		Step("V", -1f);
		Assert.Equal(80f, boxes[1].le.minHeight);
		Press("Fire1");
		// Two steps up wrap from box 1 through 0 to box 2, giving heights 40, 40, 80 and a faded
		// box 0; Fire1 then loads build index 3.
		Step("V", 1f);
		Step("V", 1f, 2f);
		Assert.Equal(new[] { 40f, 40f, 80f }, System.Array.ConvertAll(boxes, b => b.le.minHeight));
		Assert.True(boxes[2].cg.alpha > 0.95f && boxes[0].cg.alpha < 0.3f);
		Press("Fire1");
		Assert.Equal(3, Active);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void FileViewerVisitsEachFileThenReturns()
	{
		FileManager fm = null;
		Scene(1, () =>
		{
			fm = Obj("Viewer").AddComponent<FileManager>();
			fm.files = new[] { Obj("File0", null, 5f).transform, Obj("File1", null, -5f).transform };
		});
		// A moves the viewer to (5, 0, -2) within 3 s; after Next, A clears current_file and
		// returns it to the origin.
		Press(KeyCode.A);
		Engine.Run(3f);
		Assert.True(Vector3.Distance(new Vector3(5f, 0f, -2f), fm.transform.position) < 0.05f);
		fm.Next();
		Press(KeyCode.A);
		Engine.Run(3f);
		Assert.Null(FileManager.current_file);
		Assert.True(fm.transform.position.magnitude < 0.05f);
		Assert.Empty(Debug.errors);
	}
}
