/*
 * Tests the player's actions, given as Action and Jump presses, against blocks, enemies, a target
 * pad and an unstable platform in a one-scene level at build index 2. Each test builds and loads
 * that level through Level, which returns PlayerScript.instance. It then steps time with Press,
 * Engine.Frame and Engine.Run and checks positions, enabled flags, mesh names and Debug.errors.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ActTests : GameTest
{
	/// <summary>
	/// Objects made in before exist ahead of the player and those made in extra come after it, so a
	/// test can place one that the level deals with as it starts. startX goes to Setup where
	/// GameTest.AddLevel passes its start line, so -90 keeps that line far from the player unless a
	/// test passes 0. Loading runs only 0.05 s of frames, so the test starts right after the scene
	/// is built.
	/// </summary>
	static PlayerScript Level(Vector3 start, Action extra, float startX = -90f, Action before = null)
	{
		SceneManager.AddScene(2, "Level", () =>
		{
			LevelScene.Managers();
			LevelScene.GameManagerAndUI(20f);
			LevelScene.Box("Floor", 0f, -0.5f, 200f, 1f);
			LevelScene.Setup(start, startX, 90f, new Vector2(-100f, -20f), new Vector2(100f, 60f));
			before?.Invoke();
			LevelScene.Player(start.x, start.y);
			extra();
		});
		Load(2, 0.05f);
		return PlayerScript.instance;
	}

	[Fact]
	public void DashDownBreaksAChainOfBlocksThenAShotBreaksTheBlockAhead()
	{
		BreakableScript[] column = new BreakableScript[3];
		BreakableScript ahead = null;
		PlayerScript p = Level(new Vector3(-3.5f, 8f, 0f), () =>
		{
			for (int i = 0; i < 3; i++) column[i] = LevelScene.Block(-3.5f, 0.5f + i);
			ahead = LevelScene.Block(6f, 1.5f, 1f, 3f);
		});
		// Looked up after Load, because DebrisManager.sharedDebris holds nothing until the scene's
		// build has run.
		DebrisScript debris = DebrisManager.sharedDebris[0].GetComponent<DebrisScript>();

		Press("Action");
		Assert.True(p.d);
		Engine.Run(0.3f);
		Assert.False(column[2].c.enabled);
		Assert.True(column[1].c.enabled);
		Assert.Equal(column[2].transform.position, debris.transform.position);
		Assert.True(debris.t[0].gameObject.activeSelf);
		// Steps at most 300 frames while p.d holds, so a dash that never ends fails at the next
		// assert instead of looping forever.
		for (int i = 0; i < 300 && p.d; i++) Engine.Frame();
		Assert.False(p.d);
		Assert.False(p.rb.isKinematic);
		Assert.True(new Vector3(-3.5f, 0.5f, 0f) == p.t.position);
		foreach (BreakableScript b in column) Assert.False(b.c.enabled || b.rend.enabled);
		Engine.Run(1.5f);
		Assert.False(debris.t[0].gameObject.activeSelf || debris.t[1].gameObject.activeSelf);

		Press("Action");
		Assert.True(p.lr.enabled);
		// With the block centred at x 6 and 1 wide (Box and Block calls here read x, y, then
		// sizes), 5.5 is its near face; the expected end is also 0.75 above the player and at z
		// 0.1.
		Assert.True(new Vector3(5.5f, p.t.position.y + 0.75f, 0.1f) == p.lr.GetPosition(1));
		Assert.False(ahead.c.enabled);
		Assert.Equal("Shoot", p.mesh_anim.mf.sharedMesh.name);
		Engine.Run(0.6f);
		Assert.False(p.lr.enabled || ahead.rend.enabled);
		Assert.Equal("Idle", p.mesh_anim.mf.sharedMesh.name);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void StandingInTheStartLineAShotAndAJumpPassItsTrigger()
	{
		BreakableScript ahead = null;
		// Passing 0 as startX puts the start line at the player's own x, so the shot and the jump
		// both start inside it.
		PlayerScript p = Level(new Vector3(0f, 0.5f, 0f), () => ahead = LevelScene.Block(6f, 1.5f, 1f, 3f), 0f);
		Engine.Run(0.2f);
		Press("Action");
		Assert.False(ahead.c.enabled);
		Engine.Run(1f);
		Press("Jump");
		float top = 0f;
		// The loop header steps one frame after each sample, so top is the highest y over 60
		// frames of the jump.
		for (int i = 0; i < 60; i++, Engine.Frame()) top = Mathf.Max(top, p.t.position.y);
		Assert.InRange(top, 3.3f, 3.6f);
		Assert.Equal(0f, p.t.position.x, 3);
	}

	/// <summary>An enemy with a solid body inside its trigger: 2D queries skip triggers, so shots and dashes hit the body.</summary>
	static EnemyScript SolidEnemy(float x, float y)
	{
		EnemyScript e = Enemy(x, y);
		e.gameObject.AddComponent<CircleCollider2D>().radius = 0.25f;
		return e;
	}

	[Fact]
	public void DashAndShotDamageAnEnemy()
	{
		EnemyScript below = null;
		// The enemy at y 2 lies straight under the player's start at y 8, so the downward dash
		// goes through it before landing at 0.5.
		PlayerScript p = Level(new Vector3(0.5f, 8f, 0f), () => below = SolidEnemy(0.5f, 2f));
		Assert.True(below.gameObject.activeSelf);
		Press("Action");
		for (int i = 0; i < 300 && p.d; i++) Engine.Frame();
		Assert.False(below.gameObject.activeSelf);
		Assert.True(new Vector3(0.5f, 0.5f, 0f) == p.t.position);
		Engine.Frame();
		// Made after loading, while frames run, to check that an enemy added mid-level is hit by a
		// shot as well.
		EnemyScript front = SolidEnemy(5f, 1.25f);
		Press("Action");
		Assert.False(front.gameObject.activeSelf);
		Vector3 sparks = p.tSparks.localPosition;
		Engine.Run(0.3f);
		Press("Action");
		// No enemy is left ahead, so the end x lies past the level's right limit of 100 given to
		// Setup.
		Assert.True(p.lr.GetPosition(1).x > 500f);
		// With the floor gone the next Action happens in the air; the later assert checks that
		// tSparks keeps the local position it had after hitting the front enemy.
		GameObject.Find("Floor").SetActive(false);
		Engine.Frame();
		Press("Action");
		for (int i = 0; i < 300 && p.d; i++) Engine.Frame();
		Assert.True(sparks == p.tSparks.localPosition);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ATouchActionAtATargetBreaksOffADashAndJumpsWorkAgain()
	{
		PlayerScript p = Level(new Vector3(0.5f, 12f, 0f), () =>
		{
			GameObject pad = LevelScene.Obj("Pad", null, 0.5f, 5f);
			pad.tag = "Target";
			pad.AddComponent<ParticleSystem>();
			pad.AddComponent<Jump_Trigger>();
		});
		Press("Action");
		// Waits until the player is at most at y 8, up to 60 frames, then calls Action directly
		// instead of pressing a button, while the dash is still on its way down to the pad at y 5.
		for (int i = 0; i < 60 && p.t.position.y > 8f; i++) Engine.Frame();
		p.Action();
		Engine.Run(2f);
		Press("Jump");
		Assert.True(p.rb.velocity.y > 0f);
	}

	[Fact]
	public void TheLevelClearsEnemiesNearTheStartAndAHeadOnDashLandingStunsThoseInReach()
	{
		EnemyScript atStart = null, near = null, far = null;
		PlayerScript p = Level(new Vector3(0f, 6f, 0f), () =>
		{
			near = SolidEnemy(6f, 1f);
			far = SolidEnemy(20f, 1f);
		}, before: () => atStart = SolidEnemy(3f, 8f));
		Assert.False(atStart.gameObject.activeSelf);
		Assert.True(near.gameObject.activeSelf && far.gameObject.activeSelf);
		Press("Action");
		for (int i = 0; i < 300 && p.d; i++) Engine.Frame();
		// near at x 6 is in reach of the landing and gets a gravity scale of 4; far at x 20 keeps
		// 0 and stays active.
		Assert.Equal(4f, near.GetComponent<Rigidbody2D>().gravityScale);
		Assert.Equal(0f, far.GetComponent<Rigidbody2D>().gravityScale);
		Assert.True(far.gameObject.activeSelf);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ASlidingShotHitsALowBlockAndAShotGoesOffWhilePushingAWall()
	{
		BreakableScript low = null;
		PlayerScript p = Level(new Vector3(0f, 0.5f, 0f), () =>
		{
			low = LevelScene.Block(30f, 0.5f);
			LevelScene.Box("Wall", 72f, 10f, 4f, 20f);
		});
		// The axis stays at 1 for the rest of the test, so the player keeps running right into the
		// wall.
		Input.SetAxis("Horizontal", 1f);
		Engine.Run(0.5f);
		Press("Action");
		Assert.True(p.s);
		Press("Action");
		Assert.True(p.lr.enabled);
		Assert.Equal(p.t.position.y, p.lr.GetPosition(1).y, 3);
		Assert.False(low.c.enabled);
		// The 4-wide wall centred at 72 has its face at 70, so x 69.5 means the player has come up
		// against it; 600 frames bound the wait.
		for (int i = 0; i < 600 && p.t.position.x < 69.5f; i++) Engine.Frame();
		Engine.Run(0.5f);
		Assert.False(p.s || p.lr.enabled);
		Assert.Equal(0f, p.rb.velocity.x);
		Press("Action");
		Assert.True(p.lr.enabled);
		Assert.Equal(0f, p.sTimer);
	}

	[Fact]
	public void LeavingAnUnstablePlatformBlinksItOutAndThrowsTheSecondDebris()
	{
		GameObject platform = null;
		PlayerScript p = Level(new Vector3(0f, 3.5f, 0f), () =>
		{
			DebrisManager m = LevelScene.Debris();
			// A copy of the first debris is added so that sharedDebris[1] exists for the platform
			// to throw.
			m.debris = new[] { m.debris[0], UnityEngine.Object.Instantiate(m.debris[0].gameObject).transform };
			// The platform's solid top is at y 3, where the player starts standing at 3.5.
			platform = LevelScene.Box("Unstable", 0f, 2.5f, 4f, 1f, LevelScene.GroundLayer, "Unstable").gameObject;
			// A second box, a trigger 4 by 2 set 1 up, covers the space just above the platform
			// where the player stands.
			BoxCollider2D trigger = platform.AddComponent<BoxCollider2D>();
			trigger.isTrigger = true;
			trigger.size = new Vector2(4f, 2f);
			trigger.offset = new Vector2(0f, 1f);
			platform.AddComponent<MeshRenderer>();
			platform.AddComponent<UnstableScript>();
		});
		Engine.Run(0.3f);
		Assert.True(platform.activeSelf);
		Press("Jump");
		Engine.Run(0.5f);
		Assert.False(platform.activeSelf);
		Assert.True(DebrisManager.sharedDebris[1].position == platform.transform.position);
		Assert.True(DebrisManager.sharedDebris[1].GetComponent<DebrisScript>().t[0].gameObject.activeSelf);
		Engine.Run(1f);
		// After the platform is gone the player has fallen back to the floor; the value is
		// compared to two decimals.
		Assert.Equal(0.45f, p.t.position.y, 2);
		Assert.Empty(Debug.errors);
	}
}
