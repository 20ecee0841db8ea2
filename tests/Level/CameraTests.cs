/*
 * Builds level 2-1 and 2-2 scenes in code and checks the camera: where it starts inside its
 * limits, the palette and time it pushes to shaders, its screen effects, the death effects and the
 * move to the next scene when the player leaves right. Each test registers scene builders with
 * SceneManager.AddScene and loads one with Load. It then steps the Engine and reads the
 * CameraScript and PlayerScript singletons. Level builds the layout both tests share, and Frames
 * steps until a condition holds or a frame cap runs out.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class CameraTests : GameTest
{
	/// <summary>
	/// A level of section 2 (build index 11 is level 2-1): managers, the game manager unless one is kept from
	/// the level before, a floor and the player; limits from LevelSetup, or from the Left_Down object with
	/// its child Right_Up when there is none. The start line holds the player, so its timer runs at once.
	/// </summary>
	static PlayerScript Level(bool setup)
	{
		LevelScene.Managers();
		// A game manager that survives from 2-1 is kept, so when the 2-2 builder calls this helper
		// again the test can read levelIndex on that same instance.
		if (!Reset_GameManager.instance) LevelScene.GameManagerAndUI(new float[54]);
		LevelScene.Box("Floor", 40f, -0.5f, 120f, 1f);
		// The tests expect the same camera start of (15, 10) from both branches. Setup gives
		// corners (-15, -10) and (60, 60); the other branch puts Left_Down at (-15, -10) with
		// Right_Up offset by (75, 70) from it.
		if (setup) LevelScene.Setup(new Vector3(-2f, 0.5f, 0f), -4f, 200f, new Vector2(-15f, -10f), new Vector2(60f, 60f));
		else LevelScene.Obj("Right_Up", LevelScene.Obj("Left_Down", null, -15f, -10f).AddComponent<CameraLimits>().transform, 75f, 70f);
		return LevelScene.Player(-2f, 0.5f);
	}

	/// <summary>
	/// Sums the absolute red, green and blue differences and ignores alpha; for example (1, 0.5, 0)
	/// against (0.9, 0.5, 0.2) gives 0.1 + 0 + 0.2 = 0.3.
	/// </summary>
	static float Gap(Color a, Color b)
	{
		return Mathf.Abs(a.r - b.r) + Mathf.Abs(a.g - b.g) + Mathf.Abs(a.b - b.b);
	}

	static void Frames(Func<bool> until, int max = 600)
	{
		// The condition is checked before each frame, so one that already holds steps no frames.
		// After max frames the loop just stops, and the caller's next assertion reports the
		// timeout.
		for (int i = 0; i < max && !until(); i++) Engine.Frame();
	}

	[Fact]
	public void CameraFollowsInItsLimitsWithTheSectionPaletteAndLeavingRightLoadsTheNextLevel()
	{
		SceneManager.AddScene(11, "Level_2-1", () =>
		{
			CameraScript cs = Level(true).GetComponentInChildren<CameraScript>();
			CameraUI ui = cs.gameObject.AddComponent<CameraUI>();
			ui.effects = new MonoBehaviour[] { cs.gameObject.AddComponent<GlitchEffect>() };
			ui.overlay = cs.gameObject.AddComponent<ScreenOverlay>();
			ui.glitch = cs.gameObject.AddComponent<AnalogGlitch>();
			LevelScene.Obj("TimeManager").AddComponent<TimeManager>().fps = LevelScene.Obj("FPS").AddComponent<FramesPerSecond>();
			// PlayerInfo follows the player's transform; the test later expects it 2 units below
			// the player on screen.
			LevelScene.Obj("PlayerInfo").AddComponent<PlayerInfoScript>().player = cs.ps.t;
			LevelScene.Obj("Terrain").AddComponent<Ferr_ColorByDepth>().cs = cs;
		});
		// Scene 12 only has to exist so that leaving 2-1 to the right has a level to load.
		SceneManager.AddScene(12, "Level_2-2", () => Level(true));
		Load(11, 1.5f);
		CameraScript cam = CameraScript.instance;
		PlayerScript p = PlayerScript.instance;
		Assert.Null(cam.rt.parent);
		Assert.InRange(Vector3.Distance(cam.rt.position, new Vector3(15f, 10f, 0f)), 0f, 0.05f);
		// The shader globals must match palette entry 1 within 0.01, summed over the three
		// channels.
		Assert.InRange(Gap(cam.sColors[1].far, Shader.GetGlobalColor("_ColorFar")), 0f, 0.01f);
		Assert.InRange(Gap(cam.sColors[1].near, Shader.GetGlobalColor("_ColorNear")), 0f, 0.01f);
		Assert.Equal(Time.unscaledTime, Shader.GetGlobalFloat("uTime"));
		Assert.True(cam.GetComponent<GlitchEffect>().enabled);
		Assert.InRange(cam.GetComponent<ScreenOverlay>().intensity, 0.35f, 0.5f);
		Engine.Frame();
		GameObject info = GameObject.Find("PlayerInfo");
		// Checked one frame after loading, once PlayerInfo has placed itself: within 1 pixel of
		// the screen point 2 units below the player.
		Assert.InRange(Vector3.Distance(Camera.main.WorldToScreenPoint(p.t.position - Vector3.up * 2f), info.transform.position), 0f, 1f);
		UnityEngine.Object.Destroy(info); // it reads Camera.main, which is off while the level changes

		Input.SetAxis("Horizontal", 1f);
		Frames(() => p.t.position.x > 25f);
		Assert.True(cam.rt.position.x > 20f);
		// x 61 is past the right limit of 60, which is expected to start loading build index 12.
		Frames(() => p.t.position.x > 61f);
		Input.SetAxis("Horizontal", 0f);
		Frames(() => SceneManager.GetActiveScene().buildIndex == 12);
		Assert.Equal(12, Reset_GameManager.instance.levelIndex);
		// Unity's overloaded == makes destroyed objects equal null, so this checks that the old
		// player and camera went away with scene 11.
		Assert.True(p == null && cam == null);
		Engine.Run(0.5f);
		Assert.Equal(-2f, PlayerScript.instance.t.position.x, 1);
		Assert.True(CameraScript.instance.rt != null);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void LimitsOfLeftDownAndRightUpLeavingLeftReloadsUpOrDownKills()
	{
		SceneManager.AddScene(11, "Level_2-1", () => Level(false));
		Load(11, 1.5f);
		PlayerScript p = PlayerScript.instance;
		Assert.InRange(Vector3.Distance(CameraScript.instance.rt.position, new Vector3(15f, 10f, 0f)), 0f, 0.05f);
		// y 61 is above the top limit of 60, which is expected to kill on the next frame.
		p.t.position = new Vector3(0f, 61f, 0f);
		Engine.Frame();
		Assert.True(PlayerScript.dead);

		// x -16 is past the left limit of -15. This reloads the scene instead of killing, so the
		// test waits for the old player to be destroyed.
		p.t.position = new Vector3(-16f, 0f, 0f);
		Frames(() => p == null);
		Assert.True(PlayerScript.instance != null);
		Assert.Equal(11, SceneManager.GetActiveScene().buildIndex);
		Assert.False(PlayerScript.dead);
		Engine.Run(0.5f);
		// y -11 is below the bottom limit of -10.
		PlayerScript.instance.t.position = new Vector3(0f, -11f, 0f);
		Engine.Frame();
		Assert.True(PlayerScript.dead);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void DeathSlowsTimeShakesAndZoomsInThenTheRestartEasesAllBack()
	{
		LevelScene.Add();
		Load(LevelScene.Index, 1.5f);
		CameraScript cam = CameraScript.instance;
		Assert.Equal(new Vector3(0f, 0f, -16f), cam.t.localPosition);
		PlayerScript.instance.Die();
		Engine.Run(0.3f);
		// Within 0.3 s of the death, time is slowed to between 0.1 and 0.3 and the camera is
		// shaken off its rest position.
		Assert.InRange(Time.timeScale, 0.1f, 0.3f);
		Assert.NotEqual(new Vector3(0f, 0f, -16f), cam.t.localPosition);
		Assert.InRange(Mathf.Abs(cam.t.localPosition.x), 0f, 6f / 16f);
		Engine.Run(1f);
		Assert.True(PlayerScript.dead);
		// After another second the camera has zoomed in from 20 to about 14.
		Assert.InRange(cam.cam.orthographicSize, 14f, 14.2f);

		// By now the restart has run, and every value must be back at rest: time scale 1, no
		// shake, the local position (0, 0, -16) and size 20.
		Engine.Run(2.5f);
		Assert.False(PlayerScript.dead);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0f, CameraScript.shakeMgt);
		Assert.Equal(new Vector3(0f, 0f, -16f), cam.t.localPosition);
		Assert.Equal(20f, cam.cam.orthographicSize, 1);
	}
}
