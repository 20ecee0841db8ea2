/*
 * Builds small levels in code with lasers, danger boxes, enemies, doors and jump pads, and checks
 * what kills the player, when the level timer starts and what a restart puts back. The builders
 * wire each hazard's fields as its scene would. Level resets the engine, registers one scene at
 * LevelScene.Index with a floor, a start line, the player and the given hazards, then loads it and
 * returns the player. Tests move the player by input or by setting its position, use Frames to
 * wait for a condition, then read PlayerScript.dead, Reset_GameManager's state and the hazards'
 * renderers and particles.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class HazardTests : GameTest
{
	/// <summary>A laser as its scene wires it: on the Ignore Raycast layer so that its own beam cast passes it, a trigger box, line, end point, mesh and sparks.</summary>
	static LaserScript Laser(float x, float y, float startDelay = 0f, float breakDelay = 0f)
	{
		GameObject g = LevelScene.Obj("Laser", null, x, y);
		g.layer = 2;
		LaserScript l = g.AddComponent<LaserScript>();
		l.t = g.transform;
		l.lr = g.AddComponent<LineRenderer>();
		l.col = g.AddComponent<BoxCollider2D>();
		l.col.isTrigger = true;
		l.t_end = LevelScene.Obj("End", g.transform).transform;
		l.mr = LevelScene.Child<MeshRenderer>("Mesh", g.transform);
		l.t_mesh = l.mr.transform;
		l.ps = g.AddComponent<ParticleSystem>();
		// In the tests, a startDelay of 1 keeps the line off for the first 0.8 s and turns it on
		// within the next 60 frames. After a restart, a startDelay of 0.5 leaves it off until
		// about 0.6 s have passed.
		l.startDelay = startDelay;
		l.breakDelay = breakDelay;
		return l;
	}

	/// <summary>
	/// A 2 by 1 trigger tagged Danger; a running player touching it dies, a sliding one passes.
	/// </summary>
	static void Danger(float x, float y)
	{
		LevelScene.Box("Danger", x, y, 2f, 1f, 14, "Danger").isTrigger = true;
	}

	/// <summary>A pulsing laser hung at (x, y) and pointing down: its line, mesh and the child Particle it finds by name.</summary>
	static NewLaserScript NewLaser(float x, float y)
	{
		GameObject g = LevelScene.Obj("NewLaser", null, x, y);
		g.transform.eulerAngles = new Vector3(0f, 0f, 180f);
		g.AddComponent<LineRenderer>();
		g.AddComponent<MeshRenderer>();
		LevelScene.Child<ParticleSystem>("Particle", g.transform);
		NewLaserScript l = g.AddComponent<NewLaserScript>();
		// Fixed is the type these tests use; it keeps the beam on, and over the player 8 units
		// below, without waiting.
		l.type = NewLaserScript.LaserType.Fixed;
		return l;
	}

	static ParticleSystem Loop(Transform parent)
	{
		return LevelScene.Child<ParticleSystem>("Loop", parent);
	}

	/// <summary>A door (tag Target) whose target is a block, and a jump pad (tag Target).</summary>
	static DoorScript Door(float x, BreakableScript target)
	{
		GameObject g = LevelScene.Obj("Door", null, x, 0.5f);
		// Activation changes this tag to Untagged, and a restart is expected to set it back to
		// Target.
		g.tag = "Target";
		DoorScript d = g.AddComponent<DoorScript>();
		d.t = g.transform;
		d.mesh = LevelScene.Obj("Mesh", g.transform).transform;
		d.door_target = target.transform;
		d.mf = g.AddComponent<MeshRenderer>();
		d.ps = LevelScene.Child<ParticleSystem>("Burst", g.transform);
		d.psLoop = Loop(g.transform);
		return d;
	}

	static JumperScript Pad(float x)
	{
		GameObject g = LevelScene.Obj("Pad", null, x, 0.5f);
		g.tag = "Target";
		JumperScript j = g.AddComponent<JumperScript>();
		j.t = g.transform;
		j.mesh = LevelScene.Obj("Mesh", g.transform).transform;
		j.ps = LevelScene.Child<ParticleSystem>("Burst", g.transform);
		j.psLoop = Loop(g.transform);
		j.mr = g.AddComponent<MeshRenderer>();
		j.mf = g.AddComponent<MeshFilter>();
		// Two empty meshes fill the mesh slots the pad expects.
		j.meshes = new[] { new Mesh(), new Mesh() };
		return j;
	}

	/// <summary>A bare level: managers, a floor from -20 to 100, the start line at startX and the player at -2, then the hazards.</summary>
	static PlayerScript Level(Action hazards, float startX = 2f)
	{
		// The reset lets one test build and load several levels in a row, as the enemy and laser
		// tests do.
		Engine.Reset();
		SceneManager.AddScene(LevelScene.Index, "Level", () =>
		{
			LevelScene.Managers();
			LevelScene.GameManagerAndUI(20f);
			LevelScene.Box("Floor", 40f, -0.5f, 120f, 1f);
			// The finish line is at 95. A startX behind the spawn at -2 starts the timer right
			// after loading; one ahead of it keeps the timer off until the player crosses.
			LevelScene.Setup(new Vector3(-2f, 0.5f, 0f), startX, 95f, new Vector2(-15f, -10f), new Vector2(120f, 60f));
			LevelScene.Player(-2f, 0.5f);
			hazards();
		});
		// A load time of 0.05 s means a test begins almost at once, so a test that needs the level
		// to settle runs the engine itself first.
		Load(LevelScene.Index, 0.05f);
		return PlayerScript.instance;
	}

	static void Frames(Func<bool> until, int max = 600)
	{
		for (int i = 0; i < max && !until(); i++) Engine.Frame();
	}

	[Fact]
	public void ADeathBeforeTheStartLineEndsInARestart()
	{
		// The danger at x 1 lies between the spawn at -2 and the start line at 5, so the player
		// dies before the timer can start.
		PlayerScript p = Level(() => Danger(1f, 0.5f), 5f);
		Input.SetAxis("Horizontal", 1f);
		Frames(() => PlayerScript.dead, 120);
		Input.SetAxis("Horizontal", 0f);
		Assert.True(PlayerScript.dead);
		Assert.False(Reset_GameManager.timerStarted);
		Frames(() => !PlayerScript.dead);
		Assert.False(PlayerScript.dead || p.rb.isKinematic);
		Assert.Equal(-2f, p.t.position.x, 2);
	}

	[Fact]
	public void LaserKillsAndTheDeathMoveRestartsTheLevel()
	{
		SceneManager.AddScene(LevelScene.Index, "Level", () =>
		{
			LevelScene.Build();
			LevelScene.Box("Ceiling", 25f, 10.5f, 4f, 1f);
			Laser(25f, 0f);
		});
		Load(LevelScene.Index, 1f);
		PlayerScript p = PlayerScript.instance;
		Reset_GameManager gm = Reset_GameManager.instance;
		KeyScript key = UnityEngine.Object.FindObjectsOfType<KeyScript>()[0];
		BreakableScript block = UnityEngine.Object.FindObjectsOfType<BreakableScript>()[0];

		Input.SetAxis("Horizontal", 1f);
		Frames(() => p.t.position.x > 16f);
		Input.SetAxis("Horizontal", 0f);
		Engine.Run(0.5f);
		// Action starts a slide. By the time the player dies under the laser, the run has taken
		// one key and turned off the block's collider, and the restart must undo both.
		Press("Action");
		Engine.Run(0.5f);
		Input.SetAxis("Horizontal", 1f);
		Frames(() => PlayerScript.dead);
		Input.SetAxis("Horizontal", 0f);
		Assert.True(PlayerScript.dead && p.rb.isKinematic);
		Assert.InRange(p.t.position.x, 23f, 25f);
		Assert.Equal(1, gm.keys);
		Assert.False(block.c.enabled);

		Frames(() => !PlayerScript.dead);
		Assert.False(PlayerScript.dead || p.rb.isKinematic);
		Assert.Equal(-2f, p.t.position.x, 2);
		Assert.Equal(0, gm.keys);
		// After the restart the timer waits until the player moves again.
		Assert.False(Reset_GameManager.timerStarted);
		Assert.True(key.mesh.gameObject.activeSelf && key.c.enabled);
		Assert.True(block.c.enabled && block.rend.enabled);
		Input.SetAxis("Horizontal", 1f);
		Engine.Run(0.5f);
		Assert.True(Reset_GameManager.timerStarted);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void EnemiesAndDangerKillARunnerButNotASlide()
	{
		EnemyScript enemy = null;
		PlayerScript slider = Level(() => { enemy = Enemy(20f, 0.5f); Danger(35f, 0.5f); });
		Input.SetAxis("Horizontal", 1f);
		Engine.Run(0.3f);
		Press("Action");
		// The slide carries the player past the enemy at 20 and the danger at 35. The enemy is
		// expected to be knocked above y 2 instead of killing.
		Frames(() => PlayerScript.dead || slider.t.position.x > 40f, 120);
		Assert.False(PlayerScript.dead);
		Assert.True(slider.t.position.x > 40f);
		Assert.True(enemy.transform.position.y > 2f);

		foreach (Action hazard in new Action[] { () => Enemy(12f, 0.5f), () => Danger(12f, 0.5f) })
		{
			PlayerScript p = Level(hazard);
			Input.SetAxis("Horizontal", 1f);
			Frames(() => PlayerScript.dead, 120);
			Assert.True(PlayerScript.dead);
			// Running without a slide, the player must die before x 14 against a hazard at 12.
			Assert.InRange(p.t.position.x, 0f, 14f);
		}
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void LasersKillOnlyWhileOnAndNotInGodMode()
	{
		LaserScript laser = null;
		PlayerScript p = Level(() => { LevelScene.Box("Ceiling", 5f, 10.5f, 4f, 1f); laser = Laser(5f, 0f, 1f, 10f); });
		Engine.Run(0.2f);
		// Moved straight under the laser at x 5 instead of running there.
		p.t.position = new Vector3(5f, 0.5f, 0f);
		Engine.Run(0.6f);
		Assert.False(PlayerScript.dead || laser.lr.enabled);
		Frames(() => PlayerScript.dead, 60);
		Assert.True(PlayerScript.dead && laser.lr.enabled);

		NewLaserScript beam = null;
		p = Level(() => beam = NewLaser(-2f, 6f));
		// GOD_MODE is static, so it is turned back off before the test ends. The death on the very
		// next frame shows the beam checks the player each frame.
		PlayerScript.GOD_MODE = true;
		Engine.Run(1.5f);
		Assert.True(beam.GetComponent<LineRenderer>().enabled);
		Assert.False(PlayerScript.dead);
		PlayerScript.GOD_MODE = false;
		Engine.Frame();
		Assert.True(PlayerScript.dead);
	}

	[Fact]
	public void BackSkipsTheDeathMoveAndRestartPutsBackDoorsPadsAndLasers()
	{
		DoorScript door = null;
		JumperScript pad = null;
		LaserScript laser = null;
		PlayerScript p = Level(() =>
		{
			door = Door(10f, LevelScene.Block(12f, 0.5f));
			pad = Pad(20f);
			LevelScene.Box("Ceiling", 50f, 10.5f, 4f, 1f);
			laser = Laser(50f, 0f, 0.5f, 10f);
		}, -4f);
		Engine.Run(1f);
		door.SendMessage("Activate");
		pad.SendMessage("Activate");
		Engine.Run(0.5f);
		Assert.True(Reset_GameManager.timerStarted && laser.lr.enabled);
		Assert.True(door.tag == "Untagged" && !door.mf.enabled && !pad.psLoop.isPlaying);

		p.Die();
		// Waits until the death message fades in, then presses Back. That restart must be
		// immediate: alive at x -2 on the same frame, with door, pad and laser reset.
		Frames(() => UIMessage.instance.cg.alpha > 0f, 60);
		Press("Back");
		Assert.False(PlayerScript.dead);
		Assert.Equal(-2f, p.t.position.x, 1);
		Assert.True(door.tag == "Target" && door.mf.enabled && door.psLoop.isPlaying && pad.psLoop.isPlaying);
		Assert.False(laser.lr.enabled);
		Engine.Run(0.6f);
		Assert.True(laser.lr.enabled);
		Assert.Empty(Debug.errors);
	}
}
