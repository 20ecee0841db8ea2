/*
 * Checks how MusicBox responds to levels, pauses, death, slow motion and the two music panels.
 * AddLevel registers the example level with its tracks renamed and an inactive Reset_MusicUI; the
 * last fact reuses the menu scene and the Step and Accept helpers imported from OlderMenuTests.
 * Facts read the shared AudioSource a, current_index and the static lowpass filter after running
 * frames.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;
using static LevelScene;
using static OlderMenuTests;

public class MusicTests : GameTest
{
	/// <summary>The example level at build index 2, its tracks named title_artist, and the pause UI's music panel (hidden).</summary>
	static void AddLevel()
	{
		PlayerPrefs.SetInt("Progress", 1);
		PlayerPrefs.SetFloat("MusicVolume", 0.8f);
		SceneManager.AddScene(LevelScene.Index, "Level_1-1", () =>
		{
			Build();
			MusicBox mb = GameObject.Find("MusicBox").GetComponent<MusicBox>();
			// The underscore splits each name into title and artist, so the panel shows "1. Song0"
			// and "by Artist0".
			for (int i = 0; i < mb.music.Length; i++) mb.music[i].name = "Song" + i + "_Artist" + i;
			Obj("InputHelper").AddComponent<Reset_InputHelper>();
			Reset_MusicUI ui = Child<Reset_MusicUI>("MusicPanel", GameObject.Find("GameManagerAndUI").transform);
			ui.t = ui.gameObject.AddComponent<RectTransform>();
			ui.cg = ui.gameObject.AddComponent<CanvasGroup>();
			ui.currentBar = Child<Image>("Bar", ui.transform);
			ui.textTrackName = Child<Text>("Name", ui.transform);
			ui.textAttribution = Child<Text>("By", ui.transform);
			ui.gameObject.SetActive(false);
		});
	}

	[Fact]
	public void LevelMusicPlaysAndFollowsPauseAndDeath()
	{
		AddLevel();
		Load(LevelScene.Index, 2f);
		AudioSource a = MusicBox.instance.a;
		Assert.True(a.isPlaying);
		Assert.Equal("Song0_Artist0", a.clip.name);
		Assert.Equal(1f, a.pitch, 2);
		Assert.Equal(0.8f, a.volume, 2);

		// Pausing brings the pitch to 0.75 and halves the volume to 0.4 within 2 s; unpausing
		// restores both.
		Press("Escape");
		Engine.Run(2f);
		Assert.Equal(0.75f, a.pitch, 2);
		Assert.Equal(0.4f, a.volume, 2);
		Press("Escape");
		Engine.Run(2f);
		Assert.Equal(1f, a.pitch, 2);
		Assert.Equal(0.8f, a.volume, 2);

		// Death drops the pitch below 0.1 within a frame, and 0.8 s later the volume is between
		// 0.4 and 0.45.
		PlayerScript.instance.Die();
		Engine.Frame();
		Assert.True(a.pitch < 0.1f);
		Engine.Run(0.8f);
		Assert.InRange(a.volume, 0.4f, 0.45f);
	}

	[Fact]
	public void TracksFollowInOrderAndCreditsStartHalfway()
	{
		AddLevel();
		Load(LevelScene.Index);
		MusicBox mb = MusicBox.instance;
		foreach (int next in new[] { 1, 2, 3, 0 })
		{
			// Playback set 0.9 s before the end makes the next frame switch to the following
			// track, wrapping from 3 to 0.
			mb.a.time = mb.a.clip.length - 0.9f;
			Engine.Frame();
			Assert.Same(mb.music[next], mb.a.clip);
			Assert.InRange(mb.a.time, 1f, 1.1f);
		}
		// The credits flag jumps to track 3 at 60 s with the pitch still near zero.
		MusicBox.playCredits = true;
		Engine.Frame();
		Assert.Equal(3, mb.current_index);
		Assert.Same(mb.music[3], mb.a.clip);
		Assert.InRange(mb.a.time, 60f, 60.1f);
		Assert.True(mb.a.pitch < 0.1f);
	}

	[Fact]
	public void MenuScenesIgnorePauseLevelsMuffleSlowMotionAndSceneFiftySixIsSilent()
	{
		PlayerPrefs.SetInt("Progress", 1);
		PlayerPrefs.SetFloat("MusicVolume", 0.6f);
		SceneManager.AddScene(1, "Title", Managers);
		SceneManager.AddScene(3, "Level_1-2", Managers);
		SceneManager.AddScene(56, "End", () => { Managers(); GameManagerAndUI(); });
		Load(1);
		// In the menu scene at index 1 the paused flag changes neither pitch nor volume.
		UIM.paused = true;
		Engine.Run(2f);
		Assert.Equal(1f, MusicBox.instance.a.pitch, 2);
		Assert.Equal(0.6f, MusicBox.instance.a.volume, 2);

		Load(3);
		UIM.paused = false;
		// In a level, half time scale sets the cutoff to 11000 Hz with volume unchanged; pausing
		// keeps that cutoff and halves the volume from 0.6 to 0.3.
		Time.timeScale = 0.5f;
		Engine.Run(4f);
		Assert.Equal(11000f, MusicBox.lowpass.cutoffFrequency, 0);
		Assert.Equal(0.6f, MusicBox.instance.a.volume, 2);
		UIM.paused = true;
		Time.timeScale = 1f;
		Engine.Run(2f);
		Assert.Equal(11000f, MusicBox.lowpass.cutoffFrequency, 0);
		Assert.Equal(0.3f, MusicBox.instance.a.volume, 2);

		// Build index 56 is recorded but nothing plays.
		Load(56);
		Assert.Equal(56, MusicBox.instance.scene_index);
		Assert.False(MusicBox.instance.a.isPlaying);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void MusicPanelStepsTracksAndSeeksByTenths()
	{
		AddLevel();
		Load(LevelScene.Index);
		MusicBox mb = MusicBox.instance;
		Reset_MusicUI ui = GameObject.Find("GameManagerAndUI").transform.Find("MusicPanel").GetComponent<Reset_MusicUI>();
		ui.gameObject.SetActive(true);
		Engine.Frame();
		Assert.Same(ui.gameObject, Reset_GameManager.instance.currentUI);
		Assert.Equal("1. Song0", ui.textTrackName.text);
		Assert.Equal("by Artist0", ui.textAttribution.text);

		// Two steps down reach track 3 and one step up wraps to 0; the name label catches up
		// within 0.5 s.
		Step("Vertical", -1f, 2);
		Assert.Equal(3, mb.current_index);
		Engine.Run(0.5f);
		Assert.Equal("4. Song3", ui.textTrackName.text);
		Step("Vertical", 1f);
		Assert.Equal(0, mb.current_index);
		mb.a.time = 20f;
		// The first seek just after a track change leaves time at 20; after 0.5 s a step adds a
		// tenth of the 120 s clip, 20 + 12 = 32.
		Step("Horizontal", 1f);
		Assert.InRange(mb.a.time, 20f, 20.1f);
		Engine.Run(0.5f);
		Step("Horizontal", 1f);
		Assert.InRange(mb.a.time, 32f, 33f);
		Engine.Frame();
		Assert.Equal(mb.a.time / 120f, ui.currentBar.fillAmount, 3);
		// Three seeks back from about 32 stop at 0, and seeking forward from 110 would pass 120
		// and also ends at 0.
		Step("Horizontal", -1f, 3);
		Assert.InRange(mb.a.time, 0f, 0.1f);
		mb.a.time = 110f;
		Step("Horizontal", 1f);
		Assert.InRange(mb.a.time, 0f, 0.1f);
	}

	[Fact]
	public void MusicMenuKeepsThePlayingTrackOnAcceptSeeksItWhileHeldAndChangesTracks()
	{
		AddMenuScene();
		Load(1);
		Press("Escape");
		Engine.Run(0.5f);
		Step("Vertical", 1f, 2);
		Accept();
		MusicUI ui = (MusicUI)UIManager.activeUI;
		MusicBox mb = MusicBox.instance;
		mb.a.time = 10f;
		Accept();
		Assert.Equal(0, mb.current_index);
		Assert.InRange(mb.a.time, 10f, 11f);

		// Holding right stops playback while it seeks, from 10 s to 25-31 s in 0.5 s, with the
		// first card's slider following; release resumes play.
		Input.SetAxis("Horizontal", 1f);
		Engine.Run(0.5f);
		Assert.False(mb.a.isPlaying);
		Assert.InRange(mb.a.time, 25f, 31f);
		Assert.InRange(ui.cardSliders[0].fillAmount, mb.a.time / 120f - 0.01f, mb.a.time / 120f);
		Input.SetAxis("Horizontal", 0f);
		Engine.Frame();
		Assert.True(mb.a.isPlaying);

		// Picking track 4 colours its card label green and the former track's grey, and changes
		// the credit text.
		Step("Vertical", 1f);
		Accept();
		Assert.Equal(4, mb.current_index);
		Assert.Equal(Color.green, ui.cardLabels[4].color);
		Assert.Equal(Color.grey, ui.cardLabels[0].color);
		Assert.Equal("<size=24>Music by</size>\n<color=white>Orin Dask</color>", ui.copyrightText.text);
	}
}
