/*
 * Tests run the game's startup path in the test engine: intro cards, then the title scene, then
 * the loading scene, then a level. Helpers register a scene builder for each build index with
 * SceneManager.AddScene, and they register prefab objects in Resources so the game code can find
 * them by name. Each test advances time with Engine.Run and, at set points, checks the active
 * build index, the fades and PlayerPrefs. Static flags such as IntroScript.tablet and
 * IntroScript.twitchRun are set before the intro object is made, because the intro reads them when
 * it runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;
using static LevelScene;

public class StartupTests : GameTest
{
	/// <summary>A prefab the game loads or copies: kept under a hidden holder, so only its copies wake.</summary>
	internal static GameObject Prefab(string name)
	{
		GameObject holder = new GameObject("Prefabs");
		holder.SetActive(false);
		// The holder outlives scene loads, so the Resources entry still points at a live object
		// after the tests switch scenes.
		Object.DontDestroyOnLoad(holder);
		GameObject g = Obj(name, holder.transform);
		// Registered under its own name, so a lookup by that name returns this object.
		Resources.Add(name, g);
		return g;
	}

	internal static GameObject MusicBoxPrefab()
	{
		MusicBox music = Prefab("MusicBox").AddComponent<MusicBox>();
		music.a = music.gameObject.AddComponent<AudioSource>();
		music.gameObject.AddComponent<AudioLowPassFilter>();
		music.music = Clips("Track", 2, 60f);
		return music.gameObject;
	}

	/// <summary>Build index 0: the loading scene.</summary>
	internal static void AddLoadingScene()
	{
		SceneManager.AddScene(0, "Loading", () => Obj("LoadingScreen").AddComponent<LoadingScreenManager>().loadingIcon = Child<Image>("Icon", null));
	}

	static SimpleSplashScreen Splash(string name)
	{
		SimpleSplashScreen s = Obj(name).AddComponent<SimpleSplashScreen>();
		// The tests read this CanvasGroup's alpha to follow each splash's fade in and out.
		s.cg = s.gameObject.AddComponent<CanvasGroup>();
		return s;
	}

	/// <summary>The loading scene, the title (1) with its managers, title camera and platform objects, and a level (2).</summary>
	static void Scenes()
	{
		// Both prefabs are registered before any scene loads; the first test expects
		// GlobalGameManager.instance and MusicBox.instance to exist once the title is up.
		MusicBoxPrefab();
		Prefab("GlobalGameManager").AddComponent<GlobalGameManager>();
		AddLoadingScene();
		SceneManager.AddScene(1, "Title", () =>
		{
			Obj("CheckManagers").AddComponent<CheckManagers>();
			Obj("CheckMusicBox").AddComponent<CheckMusicBox>();
			TitleTests.Letters();
			Camera cam = Obj("TitleCamera").AddComponent<Camera>();
			cam.backgroundColor = Color.blue;
			Mobile_TitleCamera tc = cam.gameObject.AddComponent<Mobile_TitleCamera>();
			tc.cam = cam;
			tc.tBox = Obj("Box").transform;
			tc.ps = cam.gameObject.AddComponent<ParticleSystem>();
			tc.warning = Splash("Warning");
			tc.controls = Splash("Controls");
			tc.mainMenu = Obj("MainMenu");
			// The menu starts hidden; the first test checks that it turns on only after the
			// warning has faded.
			tc.mainMenu.SetActive(false);
			// One object is marked for tablets and the other is left at the default; the tests
			// check that only the one matching IntroScript.tablet is still found in the scene.
			Obj("TabletOnly").AddComponent<PlatformControl>().onTablet = true;
			Obj("DesktopOnly").AddComponent<PlatformControl>();
		});
		// The level has no builder here, so it loads as an empty scene; the third test registers
		// build index 2 again with a game manager in it.
		SceneManager.AddScene(2, "Level", null);
	}

	static IntroScript Intro(params IntroCard[] cards)
	{
		IntroScript intro = Obj("Intro").AddComponent<IntroScript>();
		intro.cam = intro.gameObject.AddComponent<Camera>();
		intro.logoImage = Child<Image>("Logo", intro.transform);
		intro.infoText = Child<Text>("Info", intro.transform);
		intro.cards = cards;
		return intro;
	}

	/// <summary>
	/// 0 is the loading scene, 1 the title and 2 the level.
	/// </summary>
	static int Active => SceneManager.GetActiveScene().buildIndex;

	[Fact]
	public void IntroCardsThenTitleWarningAndMenuThenLoadingSceneToLevel()
	{
		Scenes();
		Sprite logo = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
		IntroScript intro = Intro(new IntroCard { logo = logo, bg_color = Color.red, delay = 0.5f });
		// With a 0.5 s card delay, after 0.9 s the logo is fully opaque and the camera shows the
		// card's red background; 0.7 s later the title is active.
		Engine.Run(0.9f);
		Assert.True(intro.logoImage.color.a == 1f && intro.cam.backgroundColor == Color.red);
		Engine.Run(0.7f);
		Assert.Equal(1, Active);

		Mobile_TitleCamera tc = Mobile_TitleCamera.instance;
		Engine.Run(1.5f);
		// After 1.5 s on the title the warning is fully shown and the menu is still hidden; after
		// 2.5 s more the warning is gone and the menu is on.
		Assert.True(tc.warning.cg.alpha == 1f && !tc.mainMenu.activeSelf);
		Engine.Run(2.5f);
		Assert.True(tc.warning.cg.alpha == 0f && tc.mainMenu.activeSelf);
		Engine.Run(1.5f);
		Assert.Equal(1f, tc.controls.cg.alpha);
		Assert.True(GlobalGameManager.instance && MusicBox.instance);
		// No Quality was stored before, so startup must have written 2.
		Assert.Equal(2, PlayerPrefs.GetInt("Quality"));
		Assert.True(GameObject.Find("DesktopOnly") && !GameObject.Find("TabletOnly"));

		// The loading scene becomes active within one frame, and the level follows 1.2 s later;
		// the global manager carries over into it.
		LoadingScreenManager.LoadScene(2);
		Engine.Frame();
		Assert.Equal(0, Active);
		Engine.Run(1.2f);
		Assert.Equal(2, Active);
		Assert.True(GlobalGameManager.instance);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void IntroGoesToTabletSceneOrOpensTwitchBoxAndResetsOnlyUnsetVolumes()
	{
		SceneManager.AddScene(2, "Level", null);
		// With the tablet flag set and no cards, the intro goes straight to build index 2, and it
		// writes 0.5 to GlobalVolume because none was stored.
		IntroScript.tablet = true;
		Intro();
		Engine.Run(0.1f);
		Assert.Equal(2, Active);
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("GlobalVolume"));

		PlayerPrefs.SetInt("Progress", 5);
		PlayerPrefs.SetFloat("GlobalVolume", 0.3f);
		IntroScript.twitchRun = true;
		Screen.fullScreen = true;
		IntroScript intro = Intro(new IntroCard { text = "Info", bg_color = Color.green, delay = 0.2f });
		TwitchBox box = intro.tb = Obj("TwitchBox").AddComponent<TwitchBox>();
		box.cg = box.gameObject.AddComponent<CanvasGroup>();
		box.t = box.gameObject.AddComponent<RectTransform>();
		box.usernameIF = Child<InputField>("User", box.transform);
		box.tokenIF = Child<InputField>("Token", box.transform);
		Engine.Run(0.8f);
		Assert.Equal(1f, intro.infoText.color.a);
		Engine.Run(1.4f);
		Assert.Equal(2, Active);
		Assert.True(box.cg.alpha == 1f && box.cg.interactable && Cursor.visible);
		// A volume that was already stored is kept.
		Assert.Equal(0.3f, PlayerPrefs.GetFloat("GlobalVolume"));
	}

	[Fact]
	public void GameStartsAtLoadingSceneAndTitleFromALevelDropsItsManagerAndSkipsTheWarning()
	{
		Scenes();
		SceneManager.AddScene(2, "Level", () => GameManagerAndUI(20f));
		PlayerPrefs.SetInt("Progress", 3);
		PlayerPrefs.SetInt("Quality", 0);
		Screen.fullScreen = true;
		// The game starts at the loading scene, which hands over to the title within 6 s.
		Load(0, 6f);
		Assert.Equal(1, Active);
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
		Load(2);
		Assert.True(Reset_GameManager.instance);
		// The flag is set before the title reloads, so the platform objects flip and only
		// TabletOnly is left.
		IntroScript.tablet = true;
		LoadingScreenManager.LoadScene(1);
		Engine.Run(1.2f);
		Assert.Equal(1, Active);
		Assert.False(Reset_GameManager.instance);
		// Coming back from a level skips the warning: the menu is on and the warning's alpha is 0.
		Assert.True(Mobile_TitleCamera.instance.mainMenu.activeSelf && Mobile_TitleCamera.instance.warning.cg.alpha == 0f);
		// Only one of each persistent object may exist after the title reloads.
		Assert.Single(Object.FindObjectsOfType<GlobalGameManager>());
		Assert.Single(Object.FindObjectsOfType<MusicBox>());
		Assert.Equal(0, PlayerPrefs.GetInt("Quality"));
		Assert.True(GameObject.Find("TabletOnly") && !GameObject.Find("DesktopOnly"));
	}
}
