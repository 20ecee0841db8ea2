/*
 * Checks how the player moves on a long flat floor built at build index 2: run speed, jumps, wall
 * holds and wall jumps, slides, turning, the ledge hop and jump blocks. Level places the player at
 * a given point, puts the start and finish lines at -140 and 140, and lets each test add its own
 * boxes. RunUntil steps frames until a condition holds or a time cap runs out. The tests read the
 * player's flags g, w, s, d and left, along with its velocity, position and the name of its shown
 * mesh.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MoveTests : GameTest
{
	static PlayerScript Level(float x, float y, Action extra)
	{
		SceneManager.AddScene(2, "Level", () =>
		{
			LevelScene.Managers();
			LevelScene.GameManagerAndUI(20f);
			LevelScene.Box("Floor", 0f, -0.5f, 300f, 1f);
			LevelScene.Setup(new Vector3(x, y, 0f), -140f, 140f, new Vector2(-150f, -20f), new Vector2(150f, 60f));
			LevelScene.Player(x, y);
			extra();
		});
		Load(2, 0.2f);
		return PlayerScript.instance;
	}

	static void RunUntil(Func<bool> done, float seconds = 2f)
	{
		// Time is counted as 1/60 per frame rather than read from a clock, so the default of 2 s
		// means at most 120 frames.
		for (float t = 0f; t < seconds && !done(); t += 1f / 60) Engine.Frame();
	}

	static string Mesh(PlayerScript p) { return p.mesh_anim.mf.sharedMesh.name; }

	[Fact]
	public void PlayerRunsJumpsHoldsAWallWallJumpsSlidesAndTurns()
	{
		PlayerScript p = Level(0f, 0.5f, () => LevelScene.Box("Wall", 10f, 10f, 1f, 20f));
		Input.SetAxis("Horizontal", 1f);
		float top = 0f;
		// Over 18 frames of holding right, the top speed must reach between 38 and 40.
		for (int i = 0; i < 18; i++) { Engine.Frame(); top = Mathf.Max(top, p.rb.velocity.x); }
		Assert.InRange(top, 38f, 40f);
		Assert.True(p.g && !p.left);
		Assert.StartsWith("Run", Mesh(p));
		RunUntil(() => p.rb.velocity.x == 0f);

		Press("Jump");
		Assert.False(p.g);
		Assert.True(p.w);
		Assert.Equal("Wall", Mesh(p));
		Engine.Run(0.3f);
		Assert.True(p.w);
		// The wall spans x 9.5 to 10.5, and the player is held at x 9, without sideways speed.
		Assert.Equal(9f, p.t.position.x, 3);
		Assert.Equal(0f, p.rb.velocity.x);

		Input.SetAxis("Horizontal", -1f);
		Press("Jump");
		Assert.True(p.left && !p.w);
		Assert.Equal(-1f, p.mesh.localScale.x);
		Assert.True(p.rb.velocity.x < 0f && p.rb.velocity.y > 0f);
		Assert.Equal("Fall", Mesh(p));
		RunUntil(() => p.g);
		Assert.True(p.g);
		Assert.Equal(0.5f, p.t.position.y, 3);
		Assert.True(p.rb.velocity.y <= 0f);
		Engine.Run(0.5f);

		Press("Action");
		Assert.True(p.s);
		// A slide sets the speed to 60 in the facing direction, here left. It lasts more than 0.9
		// s and less than 1.1 s.
		Assert.Equal(-60f, p.rb.velocity.x, 3);
		Assert.Equal("Slide", Mesh(p));
		Engine.Run(0.9f);
		Assert.True(p.s);
		Engine.Run(0.2f);
		Assert.False(p.s);

		Input.SetAxis("Horizontal", 1f);
		Engine.Frame();
		Assert.False(p.left);
		Assert.Equal(1f, p.mesh.localScale.x);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void LeavingTheTopOfAWallWhileRisingHopsOverTheLedge()
	{
		PlayerScript p = Level(7f, 0.5f, () => LevelScene.Box("Ledge", 10f, 1.5f, 1f, 3f));
		Input.SetAxis("Horizontal", 1f);
		RunUntil(() => p.t.position.x > 8.9f && p.rb.velocity.x == 0f);
		Press("Jump");
		Assert.True(p.w);
		RunUntil(() => !p.w);
		// The ledge spans x 9.5 to 10.5 and y 0 to 3. Leaving its top while rising puts the player
		// above 3, and the player lands past the far edge at 10.5.
		Assert.True(p.rb.velocity.y > 0f && p.t.position.y > 3f);
		RunUntil(() => p.g);
		Assert.True(p.t.position.x > 10.5f);
	}

	[Fact]
	public void ARestartDuringTheLedgeHopDoesNotBlockLaterCorrections()
	{
		PlayerScript p = Level(7f, 0.5f, () => LevelScene.Box("Ledge", 10f, 1.5f, 1f, 3f));
		Input.SetAxis("Horizontal", 1f);
		RunUntil(() => p.t.position.x > 8.9f && p.rb.velocity.x == 0f);
		Press("Jump");
		RunUntil(() => !p.w);
		// wait is static and is set during the hop, so InstaRestart must clear it, or the flag
		// would still be set in the restarted level.
		Assert.True(PlayerScript.wait);
		p.InstaRestart();
		Assert.False(PlayerScript.wait);
	}

	[Fact]
	public void ASlideNeedsMotionTheWayTheHeroFacesAndAWallEndsItEarlyWithAPushBack()
	{
		PlayerScript p = Level(0f, 0.5f, () => LevelScene.Box("Wall", -32f, 10f, 4f, 20f));
		Input.SetAxis("Horizontal", 1f);
		Engine.Run(0.5f);
		Input.SetAxis("Horizontal", -1f);
		Press("Action");
		// The player was running right. Pressing left with Action turns the player but starts no
		// slide, since the motion is not yet that way.
		Assert.True(p.left);
		Assert.False(p.s);
		Assert.Equal(0f, p.sTimer);

		RunUntil(() => p.t.position.x < -15f);
		Press("Action");
		Assert.True(p.s);
		float back = 0f;
		for (int i = 0; i < 30 && p.s; i++) { Engine.Frame(); back = Mathf.Max(back, p.rb.velocity.x); }
		Assert.False(p.s);
		// The wall's right face is at -30. The slide must end early with a positive push back that
		// keeps the player right of -29.6, and with sparks playing.
		Assert.True(p.t.position.x > -29.6f);
		Assert.True(back > 0f);
		Assert.True(p.psSparks.isPlaying);
	}

	[Fact]
	public void JumpOnAJumpBlockDashesAlongItsNormalInsteadOfJumping()
	{
		PlayerScript p = Level(0f, 0.5f, () =>
		{
			LevelScene.Box("JumpBlock", 0f, -0.25f, 2f, 0.5f, 14, "Jump");
			LevelScene.Box("Ceiling", 0f, 10.5f, 4f, 1f);
		});
		Press("Jump");
		Assert.True(p.d && p.rb.isKinematic);
		RunUntil(() => !p.d);
		// The ceiling's underside is at 10, and a player standing on the floor (top at 0) sits at
		// 0.5. So 9.5 is the player pressed against the ceiling after the dash up.
		Assert.Equal(9.5f, p.t.position.y, 3);
	}
}
