/*
 * Tests touch play by building the example level with the mobile control buttons, a swipe detector
 * and two hint objects that are shown or hidden by platform. Each test then drives the player
 * through Mobile_PlayerControl calls or simulated mouse drags. Swipe results are read from the
 * list that SwipeLog fills from SwipeDetection's static events. Drag makes one full press per
 * call: press at the first point, one frame per later point, then release. IntroScript.tablet must
 * be set before TouchLevel, because the hint objects read it as the scene is built.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TouchTests : GameTest
{
	/// <summary>An object with a PlatformControl set as the scene file sets it before Awake.</summary>
	static GameObject PlatformObject(string name, bool onTablet)
	{
		// The object is made inactive first so that Awake is delayed until onTablet has been set;
		// adding the component to an active object would run Awake at once with the default value.
		GameObject g = LevelScene.Obj(name);
		g.SetActive(false);
		g.AddComponent<PlatformControl>().onTablet = onTablet;
		g.SetActive(true);
		return g;
	}

	/// <summary>The example level with the touch controls in its mobile UI and a swipe detector.</summary>
	static Mobile_PlayerControl TouchLevel()
	{
		// The scene callback fills this in only when Load builds the scene, so it is read after
		// Load returns.
		Mobile_PlayerControl controls = null;
		SceneManager.AddScene(LevelScene.Index, "Level_1-1", () =>
		{
			LevelScene.Build();
			controls = LevelScene.Child<Mobile_PlayerControl>("Controls", Object.FindObjectOfType<Reset_GameManager>().mobileUI.transform);
			LevelScene.Obj("Swipe").AddComponent<SwipeDetection>();
			PlatformObject("TouchHint", true);
			PlatformObject("KeysHint", false);
		});
		Load(LevelScene.Index, 1f);
		return controls;
	}

	static List<string> SwipeLog()
	{
		List<string> log = new List<string>();
		// These are static events, so each call adds another set of handlers; entries look like
		// "h-1" or "v1" for the axis and sign, then the direction vector's text.
		SwipeDetection.hSwipe += s => log.Add("h" + s);
		SwipeDetection.vSwipe += s => log.Add("v" + s);
		SwipeDetection.OnSwipe += d => log.Add(d.ToString());
		SwipeDetection.onHold += () => log.Add("hold");
		return log;
	}

	/// <summary>Presses Mouse0 at from, moves the pointer to each next point one frame apiece, then releases.</summary>
	static void Drag(params Vector2[] points)
	{
		Input.SetMouse(points[0]);
		Input.SetButton("Mouse0", true);
		// The frame with the button down at the first point is the press start; the release gets
		// its own frame after the last point.
		Engine.Frame();
		for (int i = 1; i < points.Length; i++)
		{
			Input.SetMouse(points[i]);
			Engine.Frame();
		}
		Input.SetButton("Mouse0", false);
		Engine.Frame();
	}

	[Fact]
	public void TabletRunPlaysWithTouchButtonsAndSwipes()
	{
		IntroScript.tablet = true;
		Mobile_PlayerControl controls = TouchLevel();
		PlayerScript player = PlayerScript.instance;
		Assert.True(GameObject.Find("TouchHint") != null);
		Assert.True(GameObject.Find("KeysHint") == null);

		controls.MoveRight();
		// The 300-frame cap stops the loop if the player never reaches x 16.
		for (int i = 0; i < 300 && player.t.position.x < 16f; i++) Engine.Frame();
		controls.StopMovement();
		Engine.Run(0.5f);
		Assert.InRange(player.t.position.x, 16f, 19.5f);
		BreakableScript block = Object.FindObjectOfType<BreakableScript>();
		controls.Action();
		Engine.Run(0.5f);
		Assert.False(block.c.enabled);

		float y = player.t.position.y;
		controls.Jump();
		Engine.Run(0.2f);
		Assert.True(player.t.position.y > y + 1f);

		List<string> log = SwipeLog();
		// The drag moves 200 left and 20 up, so the horizontal axis wins and one left swipe is
		// logged.
		Drag(new Vector2(600f, 300f), new Vector2(400f, 320f));
		Assert.Equal(new[] { "h-1", Vector2.left.ToString() }, log);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void SwipeTakesTheDragsMainDirectionOncePerPress()
	{
		LevelScene.Obj("Swipe").AddComponent<SwipeDetection>();
		List<string> log = SwipeLog();
		// The first drag moves (+200, +50) then (+300, 0) but logs one right swipe. The second,
		// (-20, -200), logs down. The third, (+70, +70), is expected to count as vertical up.
		Drag(new Vector2(100f, 100f), new Vector2(300f, 150f), new Vector2(600f, 150f));
		Drag(new Vector2(300f, 300f), new Vector2(280f, 100f));
		Drag(new Vector2(300f, 300f), new Vector2(370f, 370f));
		Assert.Equal(new[] { "h1", Vector2.right.ToString(), "v-1", Vector2.down.ToString(), "v1", Vector2.up.ToString() }, log);
	}

	[Fact]
	public void ShortPressHoldsAndSecondTouchCancels()
	{
		LevelScene.Obj("Swipe").AddComponent<SwipeDetection>();
		List<string> log = SwipeLog();
		// A press with no movement and a press moving only (40, 20) both count as holds rather
		// than swipes.
		Drag(new Vector2(300f, 300f));
		Drag(new Vector2(300f, 300f), new Vector2(340f, 320f));
		Assert.Equal(new[] { "hold", "hold" }, log);

		log.Clear();
		Input.SetMouse(new Vector2(300f, 300f));
		Input.SetButton("Mouse0", true);
		Engine.Frame();
		// A second finger with id 1 appears while the mouse is still down; the empty log shows
		// that nothing from this press or the following one was reported.
		Input.SetTouches(new Touch(), new Touch { fingerId = 1 });
		Engine.Frame();
		Input.SetTouches();
		Drag(new Vector2(600f, 300f));
		Assert.Empty(log);
	}

	[Fact]
	public void SetHIsIgnoredWhileDeadButAFingerLiftedThenStopsTheRun()
	{
		IntroScript.tablet = true;
		TouchLevel();
		PlayerScript player = PlayerScript.instance;
		player.SetH(-1);
		Engine.Run(0.2f);
		Assert.True(player.left);
		Assert.Equal(-1f, player.rh);

		player.Die();
		// After Die, SetH(1) is expected to leave h at -1.
		player.SetH(1);
		Assert.Equal(-1f, player.h);
		player.ResetH();
		Engine.Run(2f);
		Assert.False(PlayerScript.dead);
		float x = player.t.position.x;
		Engine.Run(0.5f);
		Assert.Equal(0f, player.rh);
		// The 2 is the number of decimal places compared, so the player must stay put after
		// respawning with no finger down.
		Assert.Equal(x, player.t.position.x, 2);
	}

	[Fact]
	public void PlatformControlShowsDesktopObjectsOffTablet()
	{
		// IntroScript.tablet is not set in this test, so the tablet object is expected to turn
		// itself off and the desktop one to stay on.
		Assert.False(PlatformObject("TouchHint", true).activeSelf);
		Assert.True(PlatformObject("KeysHint", false).activeSelf);
	}
}
