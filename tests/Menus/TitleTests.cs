/*
 * Tests build title-scene objects by hand, register them as build index 1, and step the engine to
 * check glitch effects, letter colours, spinning logo parts, and the fades that lead through the
 * loading scene to the level. Letters and Header are also used by StartupTests. Meshes gives each
 * child its own named shared mesh, so the asserts can tell an original mesh from a swapped or
 * instanced one. Static fields such as HeaderScript.startGlitch and CameraScript.shakeMgt are set
 * or read directly between engine runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;
using static LevelScene;

public class TitleTests : GameTest
{
	/// <summary>TitleCameraBG with its seven letters.</summary>
	internal static TitleCameraBG Letters()
	{
		TitleCameraBG bg = Obj("TitleBG").AddComponent<TitleCameraBG>();
		bg.ltrs = new Transform[7];
		// bg.rend is filled here but not allocated, so TitleCameraBG must already hold at least
		// seven slots; each letter's renderer sits at the same index as its transform in ltrs.
		for (int i = 0; i < 7; i++) bg.ltrs[i] = (bg.rend[i] = Child<MeshRenderer>("Letter" + i, bg.transform, i)).transform;
		// The asserts expect Color.blue, the first of cColors, after a glitch in the default
		// theme, and Color.red, the first of aColors, once LightTheme is active.
		bg.aColors = new[] { Color.red, Color.yellow };
		bg.bColors = new[] { Color.white, Color.black };
		bg.cColors = new[] { Color.blue, Color.cyan };
		return bg;
	}

	static MeshFilter[] Meshes(Transform parent, int count)
	{
		MeshFilter[] mfs = new MeshFilter[count];
		for (int i = 0; i < count; i++)
		{
			mfs[i] = Child<MeshFilter>("Part" + i, parent, i);
			// Names M0, M1 and so on let the asserts check that a filter still holds its original
			// mesh, or that it now holds a copy with " Instance" added to the name.
			mfs[i].sharedMesh = new Mesh { name = "M" + i };
			mfs[i].gameObject.AddComponent<MeshRenderer>();
		}
		return mfs;
	}

	static HeaderScript Header()
	{
		HeaderScript header = Obj("Header").AddComponent<HeaderScript>();
		header.gameObject.AddComponent<ParticleSystem>();
		header.glitch = new Material((Shader)null);
		Meshes(header.transform, 3);
		return header;
	}

	static void AssertLetters(TitleCameraBG bg, Color color)
	{
		// One block is reused; GetPropertyBlock overwrites it with each renderer's values, so a
		// letter passes only if its colour was set through a property block.
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		foreach (MeshRenderer r in bg.rend)
		{
			r.GetPropertyBlock(block);
			Assert.True(r.gameObject.activeSelf && block.GetColor("_Color") == color);
		}
	}

	[Fact]
	public void TitleVisualsGlitchSettleAndFadeOutToTheLevel()
	{
		StartupTests.AddLoadingScene();
		SceneManager.AddScene(2, "Level", null);
		TitleCameraBG bg = null;
		GameObject light = null;
		HeaderScript header = null;
		TitleCamera tc = null;
		Logo logo = null;
		Transform spinner = null, stage = null;
		MeshRenderer glitchMesh = null;
		RotatorScript rot = null;
		SceneManager.AddScene(1, "Title", () =>
		{
			bg = Letters();
			(light = Obj("LightTheme")).AddComponent<ChangeLogoColors>();
			light.SetActive(false);
			header = Header();
			tc = Obj("Camera").AddComponent<TitleCamera>();
			tc.glitch = tc.gameObject.AddComponent<AnalogGlitch>();
			logo = Obj("Logo").AddComponent<Logo>();
			Meshes(logo.transform, 3);
			spinner = Meshes(Obj("LogoScript").AddComponent<LogoScript>().transform, 1)[0].transform;
			glitchMesh = Obj("GlitchMesh").AddComponent<MeshRenderer>();
			glitchMesh.gameObject.AddComponent<GlitchMesh>().mat = new Material((Shader)null);
			rot = Obj("Rotator").AddComponent<RotatorScript>();
			rot.t = rot.transform;
			Meshes(rot.transform, 2);
			rot.glitchMeshes = new[] { new Mesh(), new Mesh() };
			stage = Obj("StageSelector").AddComponent<StageSelector>().transform;
		});
		// The title loads and runs for 0.05 s before the glitch starts, so its objects have woken.
		Load(1, 0.05f);
		bg.StartGlitch();
		Engine.Run(1f);
		AssertLetters(bg, Color.blue);
		// A glitch turns the glitch mesh on, sets the camera shake to 2, and moves the material's
		// texture scale away from one.
		Assert.True(glitchMesh.enabled && CameraScript.shakeMgt == 2f);
		Assert.NotEqual(Vector2.one, glitchMesh.GetComponent<GlitchMesh>().mat.mainTextureScale);
		light.SetActive(true);
		Engine.Run(1f);
		AssertLetters(bg, Color.red);

		float least = 360f;
		// The spinner's lowest yaw over 48 frames must fall below 80, which shows it turns through
		// low angles instead of staying still.
		for (int f = 0; f < 48; f++, Engine.Frame()) least = Mathf.Min(least, spinner.localEulerAngles.y);
		Assert.True(least < 80f);
		// The header's filters keep their own meshes after the title settles.
		for (int i = 0; i < 3; i++) Assert.Equal("M" + i, header.mfs[i].sharedMesh.name);
		Assert.Equal(0.25f, tc.glitch.scanLineJitter);
		// Each logo part now holds an instanced mesh and is visible.
		foreach (MeshFilter mf in logo.GetComponentsInChildren<MeshFilter>())
			Assert.True(mf.sharedMesh.name.EndsWith(" Instance") && mf.GetComponent<Renderer>().enabled);
		Assert.True(Quaternion.Angle(rot.t.rotation, Quaternion.identity) > 90f);
		Engine.Run(0.3f);
		Quaternion turned = rot.t.rotation;
		Engine.Frame();
		// The rotator turns 1.5 degrees per frame, checked to two decimal places.
		Assert.Equal(1.5f, Quaternion.Angle(turned, rot.t.rotation), 2);
		foreach (MeshFilter mf in rot.mfPoints)
			Assert.True(Quaternion.Angle(mf.transform.rotation, Quaternion.identity) < 2f && System.Array.IndexOf(rot.glitchMeshes, mf.sharedMesh) >= 0);
		float y = stage.eulerAngles.y;
		Engine.Frame();
		// The stage selector turns 6 degrees per frame; DeltaAngle keeps the check right when the
		// angle wraps past 360.
		Assert.Equal(6f, Mathf.DeltaAngle(y, stage.eulerAngles.y), 3);

		// LogoGlitch waits a frame at a time for the logo to turn black.
		bg.logoMat = new Material((Shader)null);
		bg.StartCoroutine(bg.LogoGlitch());
		// The engine runs on a worker task with a 9 s cap, so a coroutine that never ends fails
		// the test instead of hanging it.
		Assert.True(System.Threading.Tasks.Task.Run(() => Engine.Run(2.5f)).Wait(9000));
		// After StartGlitch(true, 2) and then a plain StartGlitch, the title fades out: the
		// loading scene is active 0.5 s later and the level 1.2 s after that.
		bg.StartGlitch(true, 2);
		Engine.Run(0.1f);
		bg.StartGlitch();
		Engine.Run(0.4f);
		Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
		Engine.Run(1.2f);
		Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void HeaderGlitchTwoHidesTheHeaderAndOneShowsItAgain()
	{
		HeaderScript header = null;
		SceneManager.AddScene(1, "Title", () => header = Header());
		Load(1, 2f);
		HeaderScript.startGlitch = 2;
		Engine.Run(0.5f);
		// The header consumes the value and sets it back to 0; a 2 clears all its meshes.
		Assert.Equal(0, HeaderScript.startGlitch);
		Assert.All(header.mfs, mf => Assert.Null(mf.sharedMesh));
		HeaderScript.startGlitch = 1;
		Engine.Run(0.5f);
		// A 1 puts the meshes kept in ms back, each at its own index.
		for (int i = 0; i < 3; i++) Assert.Equal(header.ms[i], header.mfs[i].sharedMesh);
	}

	[Fact]
	public void OlderTitleFadesInOnLaterLoadsSettlesLettersAndFadesOutToLevel()
	{
		// One MusicBox prefab serves both title loads; after the first load MusicBox.instance must
		// exist.
		GameObject music = StartupTests.MusicBoxPrefab();
		Title title = null;
		SceneManager.AddScene(1, "Title", () =>
		{
			Camera cam = Child<Camera>("Camera", Obj("Box").transform);
			title = cam.gameObject.AddComponent<Title>();
			title.glitch = cam.gameObject.AddComponent<GlitchEffect>();
			title.new_glitch = cam.gameObject.AddComponent<AnalogGlitch>();
			title.ps = cam.gameObject.AddComponent<ParticleSystem>();
			title.title_mat = new Material((Shader)null);
			title.music_obj = music;
			MeshFilter[] letters = Meshes(Obj("Letters").transform, 7);
			for (int i = 0; i < 7; i++)
			{
				title.l_obj[i] = letters[i].gameObject;
				// Each letter gets a standby mesh; once the title settles, each letter shows one
				// of them.
				title.standby[i] = new Mesh();
			}
			MainMenu menu = title.menu = Obj("Menu").AddComponent<MainMenu>();
			menu.gameObject.AddComponent<RectTransform>();
			menu.gameObject.AddComponent<CanvasGroup>();
			menu.tip = Child<Text>("Tip", menu.transform);
			menu.frame = Child<Image>("Frame", menu.transform).rectTransform;
			menu.btn = new[] { Child<Text>("Button", menu.transform).rectTransform };
			Obj("Fenvotor").AddComponent<Fenvotor_API>().title = title;
		});
		SceneManager.AddScene(2, "Level", null);
		Load(1, 1f);
		Assert.Equal(new Rect(0f, 0f, 1f, 1f), title.GetComponent<Camera>().rect);
		Assert.True(MusicBox.instance);
		Load(1, 2f);
		// On the second load the camera is letterboxed to the middle half of the screen and the
		// menu is fully shown, whereas the first load used the full screen.
		Assert.Equal(new Rect(0f, 0.25f, 1f, 0.5f), title.GetComponent<Camera>().rect);
		Assert.Equal(1f, title.menu.GetComponent<CanvasGroup>().alpha);
		foreach (GameObject letter in title.l_obj) Assert.Contains(letter.GetComponent<MeshFilter>().sharedMesh, title.standby);
		// An idle burst tilts only the letter it glitches, and sets it straight again.
		Assert.True(System.Array.FindAll(title.l_obj, o => o.transform.localEulerAngles != Vector3.zero).Length <= 1);
		// The coroutine is started by name with argument 2; the level is active 1.2 s later.
		title.StartCoroutine("Fade_Out", 2);
		Engine.Run(1.2f);
		Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
		Assert.Empty(Debug.errors);
	}
}
