/*
 * Builds a flat test level with doors, jump and dash pads, triggers and a teleport, then checks
 * what Action and Jump do to the player and to those objects. Targets carry the "Target" tag, and
 * an activated one is retagged "Untagged", which several assertions use as the sign of activation.
 * Each helper wires the component fields a scene would set. RunUntil steps frames until a position
 * or flag condition holds.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TargetTests : GameTest
{
	/// <summary>
	/// Unity's built-in layer 2, Ignore Raycast, used here for the trigger and teleport boxes.
	/// </summary>
	const int NoRayLayer = 2;

	static PlayerScript Level(Action extra)
	{
		SceneManager.AddScene(2, "Level", () =>
		{
			LevelScene.Managers();
			LevelScene.GameManagerAndUI(20f);
			// The floor spans x from -150 to 150 with its top at y = 0, and the player starts at y
			// = 0.5 on it.
			LevelScene.Box("Floor", 0f, -0.5f, 300f, 1f);
			LevelScene.Setup(new Vector3(0f, 0.5f, 0f), -140f, 140f, new Vector2(-150f, -20f), new Vector2(150f, 60f));
			LevelScene.Player(0f, 0.5f);
			// Extra objects are added last, inside the scene build, so they exist as soon as the
			// level has loaded.
			extra();
		});
		Load(2, 0.2f);
		return PlayerScript.instance;
	}

	static GameObject Target(string name, float x, float y)
	{
		GameObject g = LevelScene.Obj(name, null, x, y);
		g.tag = "Target";
		return g;
	}

	static DoorScript Door(float x, float y, BreakableScript target)
	{
		// door_target is the breakable block the door opens; the first test checks that its
		// collider is off after activation.
		DoorScript door = Target("Door", x, y).AddComponent<DoorScript>();
		door.t = door.transform;
		door.mesh = LevelScene.Obj("Mesh", door.t).transform;
		door.mf = door.mesh.gameObject.AddComponent<MeshRenderer>();
		door.door_target = target.transform;
		door.ps = LevelScene.Child<ParticleSystem>("Burst", door.t);
		door.psLoop = LevelScene.Child<ParticleSystem>("Loop", door.t);
		return door;
	}

	static JumperScript Pad(float x, float y, bool dash, Vector2 dir)
	{
		JumperScript pad = Target("Jumper", x, y).AddComponent<JumperScript>();
		pad.t = pad.transform;
		pad.mesh = LevelScene.Obj("Mesh", pad.t).transform;
		pad.mf = pad.mesh.gameObject.AddComponent<MeshFilter>();
		pad.mr = pad.mesh.gameObject.AddComponent<MeshRenderer>();
		// The dash test expects the Dash mesh, the second entry, on a pad whose dash flag is set.
		pad.meshes = new[] { new Mesh { name = "Jump" }, new Mesh { name = "Dash" } };
		pad.ps = LevelScene.Child<ParticleSystem>("Burst", pad.t);
		pad.psLoop = LevelScene.Child<ParticleSystem>("Loop", pad.t);
		pad.dash = dash;
		pad.dashDir = dir;
		return pad;
	}

	static void RunUntil(Func<bool> done, float seconds = 3f)
	{
		// Steps at most seconds × 60 frames (180 for the default 3 s) and stops early once done
		// returns true.
		for (float t = 0f; t < seconds && !done(); t += 1f / 60) Engine.Frame();
	}

	[Fact]
	public void ActionOrJumpActivatesTheDoorPadAndTriggerInReach()
	{
		DoorScript doorA = null, doorB = null, doorC = null;
		TriggerScript trigger = null;
		PlayerScript p = Level(() =>
		{
			// Door A sits 2 units from the start point, so Action reaches it without the player
			// moving.
			doorA = Door(2f, 1.5f, LevelScene.Block(2f, 8f));
			Pad(11f, 0.5f, false, Vector2.up);
			doorB = Door(45f, 10f, LevelScene.Block(50f, 10f));
			doorC = Door(70f, 1.5f, LevelScene.Block(75f, 1.5f));
			// The 5 × 5 trigger around x = 45 activates door B on entry and passes Action to door
			// C at x = 70, far from the player.
			trigger = LevelScene.Box("Trigger", 45f, 1.5f, 5f, 5f, NoRayLayer, "Target").gameObject.AddComponent<TriggerScript>();
			trigger.GetComponent<BoxCollider2D>().isTrigger = true;
			trigger.gameObject.AddComponent<ParticleSystem>();
			trigger.activating_list = new[] { doorB.transform };
			trigger.target = doorC.transform;
			trigger.player = GameObject.FindWithTag("Player").transform;
			trigger.dir = Vector3.up;
			// The ceiling's underside is at y = 12; the player ends 0.5 below it, at 11.5.
			LevelScene.Box("Ceiling", 45f, 12.5f, 4f, 1f);
		});

		Press("Action");
		Assert.True(doorA.CompareTag("Untagged"));
		Assert.False(doorA.door_target.GetComponent<BreakableScript>().c.enabled);
		Assert.True(doorA.ps.isPlaying && !doorA.psLoop.isPlaying);
		Assert.False(p.lr.enabled);
		Engine.Run(1.5f);
		Assert.False(doorA.mf.enabled);

		Input.SetAxis("Horizontal", 1f);
		// Stop just short of the pad at x = 11, then jump.
		RunUntil(() => p.t.position.x > 9f);
		Press("Jump");
		Assert.Equal(40f, p.rb.velocity.x, 3);
		Assert.True(p.rb.velocity.y > 10f);

		RunUntil(() => p.t.position.x > 43f);
		// Entering the trigger was enough to activate door B; door C waits for Action.
		Assert.True(doorB.CompareTag("Untagged"));
		Assert.True(doorC.CompareTag("Target"));
		Press("Action");
		Assert.True(doorC.CompareTag("Untagged"));
		Assert.True(trigger.GetComponent<ParticleSystem>().isPlaying);
		Assert.True(p.d);
		// Wait for p.d to clear, then check the height the player reached under the ceiling.
		RunUntil(() => !p.d);
		Assert.Equal(11.5f, p.t.position.y, 3);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ActionActivatesTheNearestTargetInReach()
	{
		DoorScript near = null, far = null;
		Level(() =>
		{
			near = Door(1f, 0.5f, LevelScene.Block(1f, 8f));
			far = Door(3f, 0.5f, LevelScene.Block(3f, 8f));
		});
		// Doors at x = 1 and x = 3 are both near the start, but only the nearer one is activated.
		Press("Action");
		Assert.True(near.CompareTag("Untagged"));
		Assert.True(far.CompareTag("Target"));
	}

	[Fact]
	public void ADashPadDashesAlongItsDirectionIntoATeleportThatMovesThePlayerToItsPoint()
	{
		JumperScript pad = null;
		Transform point = null;
		PlayerScript p = Level(() =>
		{
			pad = Pad(2f, 0.5f, true, Vector2.right);
			GameObject teleport = LevelScene.Box("Teleport", 10f, 1.5f, 1f, 3f, NoRayLayer).gameObject;
			teleport.GetComponent<BoxCollider2D>().isTrigger = true;
			// The point sits at local (20, 5) under the teleport at (10, 1.5), which makes world
			// (30, 6.5), the position asserted after the dash.
			point = LevelScene.Child<ParticleSystem>("Point", teleport.transform, 20f, 5f).transform;
			teleport.AddComponent<Teleport_Script>();
		});
		Assert.Equal("Dash", pad.mf.sharedMesh.name);
		Press("Action");
		Assert.True(p.d && p.rb.isKinematic);
		RunUntil(() => !p.d);
		Assert.False(p.rb.isKinematic);
		// Unity's Vector3 == compares within a small tolerance, not exactly.
		Assert.True(new Vector3(30f, 6.5f, 0f) == p.t.position);
		// After the teleport the velocity keeps the dash direction (right) at a speed of 40.
		Assert.Equal(new Vector2(40f, 0f), p.rb.velocity);
		Assert.True(point.GetComponent<ParticleSystem>().isPlaying);
		Engine.Run(1.5f);
		Assert.False(pad.mr.enabled);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void AGlancingDashOntoTheFloorTurnsIntoAFastSlide()
	{
		PlayerScript p = Level(() => Pad(2f, 0.5f, true, new Vector2(1f, -1f)));
		Press("Action");
		Assert.True(p.d);
		RunUntil(() => !p.d);
		Engine.Run(0.1f);
		Assert.True(p.s && p.g);
		// 80 is twice the 40 seen after the pad jump and the straight dash.
		Assert.Equal(80f, p.rb.velocity.x, 3);
	}

	[Fact]
	public void AJumpTriggerInReachThrowsThePlayerUpAndOneOutOfReachLeavesAPlainJump()
	{
		// The jump trigger is 3.9 from the start; after walking past x = 0.2 it is under 3.7 away,
		// and it then throws the player.
		PlayerScript p = Level(() => Target("JumpTrigger", 3.9f, 0.5f).AddComponent<Jump_Trigger>().gameObject.AddComponent<ParticleSystem>());
		Press("Jump");
		// The first press gives a plain jump with no sideways speed.
		Assert.Equal(0f, p.rb.velocity.x);
		Assert.True(p.rb.velocity.y > 10f);
		RunUntil(() => p.g && p.rb.velocity.y == 0f);
		Input.SetAxis("Horizontal", 1f);
		RunUntil(() => p.t.position.x > 0.2f);
		Input.SetAxis("Horizontal", 0f);
		Press("Jump");
		Engine.Run(0.3f);
		// The second jump carries the player past the trigger, beyond x = 4 and above y = 1.5.
		Assert.True(p.t.position.x > 4f && p.t.position.y > 1.5f);
		Assert.Empty(Debug.errors);
	}
}
