/*
 * Tests cover small tools and helpers: mesh tools and frame-time displays in a scene dressed like
 * a title, Helper's section and time maths, Bezier curves, the object pool, and a simple
 * controller. MeshObject creates a child object with a renderer and a shared mesh of the given
 * vertices, named after the object. Near compares vectors with Unity's Vector3 ==, which allows a
 * small tolerance, and puts both values in the failure message.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ToolsTests : GameTest
{
	static MeshFilter MeshObject(string name, Transform parent, float x, float y, params Vector3[] vertices)
	{
		MeshFilter mf = LevelScene.Child<MeshFilter>(name, parent, x, y);
		mf.gameObject.AddComponent<MeshRenderer>();
		mf.sharedMesh = new Mesh { name = name, vertices = vertices };
		return mf;
	}

	static void Near(Vector3 expected, Vector3 actual) { Assert.True(expected == actual, expected + " is not " + actual); }

	/// <summary>
	/// The expected UVs are the x and z of these vertices.
	/// </summary>
	static readonly Vector3[] Tri = { new Vector3(0f, 0f, 0f), new Vector3(1f, 1f, 2f), new Vector3(-1f, 0.5f, 3f) };

	[Fact]
	public void TitleSceneToolsShapeMeshesShowFrameTimeAndLoadTheLevel()
	{
		// A title scene dressed with the small tools, then its manager loads the first level.
		MeshFilter ground = MeshObject("Ground", null, 0f, 0f, Tri);
		ground.gameObject.AddComponent<VertexColor>();
		ground.gameObject.AddComponent<_02>();
		MeshFilter later = MeshObject("Later", null, 0f, 0f, Tri);
		later.gameObject.AddComponent<MainScript>();
		Vector3[] rest = Enumerable.Range(0, 40).Select(i => new Vector3(i, i * 0.5f, 1f)).ToArray();
		MeshFilter glitch = MeshObject("Glitch", null, 0f, 0f, rest);
		glitch.gameObject.AddComponent<MeshGlitchScript>();
		// Combined has no vertices of its own. Part A sits at (5,0) and part B at (0,2), so the
		// combined vertices are Tri[1] + (5,0,0) = (6,1,2) and Tri[2] + (0,2,0) = (-1,2.5,3), and
		// the parts are then deactivated.
		MeshFilter combined = MeshObject("Combined", null, 0f, 0f);
		MeshFilter partA = MeshObject("A", combined.transform, 5f, 0f, Tri[1]);
		MeshObject("B", combined.transform, 0f, 2f, Tri[2]);
		combined.gameObject.AddComponent<CombineMeshes>();
		LevelScene.Child<Text>("FPS", null).gameObject.AddComponent<FPS>();
		LevelScene.Obj("FramesPerSecond").AddComponent<FramesPerSecond>();
		Camera cam = LevelScene.Child<Camera>("UICamera", null);
		cam.gameObject.AddComponent<ZEM>();
		UIM_BackCam backCam = LevelScene.Obj("BackCam").AddComponent<UIM_BackCam>();
		backCam.messages = new[] { LevelScene.Obj("Message").transform };
		LevelScene.Obj("OtherBackCam").AddComponent<UIM_BackCam>().messages = new Transform[0];
		TitleScreenManager title = LevelScene.Obj("TitleScreenManager").AddComponent<TitleScreenManager>();
		LevelScene.Add();

		Engine.Run(0.5f);
		// MainScript has not set any UVs by 0.5 s; after 1.5 s in total they match the vertices' x
		// and z.
		Assert.Empty(later.sharedMesh.uv);
		Engine.Run(1f);
		Color[] colors = ground.sharedMesh.colors;
		Assert.True(colors[0] == Color.gray / 2f && colors[1] == Color.gray / 6f && colors[2] == Color.gray / 3f);
		Vector2[] xz = Tri.Select(v => new Vector2(v.x, v.z)).ToArray();
		Assert.Equal(xz, ground.sharedMesh.uv);
		Assert.Equal(xz, later.sharedMesh.uv);
		Vector3[] jittered = glitch.sharedMesh.vertices;
		// The glitch moves only x, by at most 0.05, and leaves every y as it was.
		Assert.All(Enumerable.Range(0, 40), i => Assert.InRange(jittered[i].x - rest[i].x, -0.05f, 0.05f));
		Assert.Equal(rest.Select(v => v.y), jittered.Select(v => v.y));
		Assert.NotEqual(rest.Select(v => v.x), jittered.Select(v => v.x));
		Assert.Equal(new[] { new Vector3(6f, 1f, 2f), new Vector3(-1f, 2.5f, 3f) }, combined.sharedMesh.vertices);
		Assert.True(combined.gameObject.activeSelf);
		Assert.False(partA.gameObject.activeSelf);
		// MeshGlitchScript runs the game at 0.8: FPS shows scaled frame time, FramesPerSecond real time.
		Assert.Equal(0.8f, Time.timeScale);
		// A 16.7 ms frame scaled by 0.8 shows as 13.3 ms, and 1000 / 13.3 is about 75 fps;
		// FramesPerSecond shows the unscaled 16.7 ms.
		Assert.Equal("13.3 ms\n75 fps", GameObject.Find("FPS").GetComponent<Text>().text);
		Assert.Equal(new[] { "16.7 ms (60 fps)" }, GUI.labels);
		Assert.Equal(0, cam.eventMask);
		// The empty array on the second BackCam does not replace the shared messages.
		Assert.Same(backCam.messages, UIM_BackCam.sharedMessages);
		// Once the glitch object is gone, the time scale is back to 1 on the next frame.
		Object.Destroy(glitch.gameObject);
		Engine.Frame();
		Assert.Equal(1f, Time.timeScale);

		// The level is active after one frame, and its player exists.
		title.LoadScene(LevelScene.Index);
		Engine.Frame();
		Assert.Equal(LevelScene.Index, SceneManager.GetActiveScene().buildIndex);
		Assert.NotNull(PlayerScript.instance);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void HelperSplitsSectionsFormatsTimeAndWrapsSteps()
	{
		// Nine levels per section: 0 to 8 are section 0, 9 is section 1 and 20 is section 2. Level
		// 20's section runs from 18 to 26.
		Assert.Equal(new[] { 0, 0, 1, 2 }, new[] { 0, 8, 9, 20 }.Select(Helper.SectionIndex));
		Assert.Equal(18, Helper.FirstSectionIndex(20));
		Assert.Equal(26, Helper.LastSectionIndex(20));
		// The format is seconds, a colon, then milliseconds in three digits: 75.5 gives "75:500".
		Assert.Equal("75:500", Helper.FormatTime(75.5f));
		Assert.Equal("0:125", Helper.FormatTime(0.125f));
		Assert.Equal("12:283", Helper.FormatTime(12.283f));
		// Steps wrap within 0 to 3 for a count of 4: 3 + 1 gives 0, and 0 - 1 gives 3.
		Assert.Equal(3, Helper.IntStep(2, 1, 4));
		Assert.Equal(0, Helper.IntStep(3, 1, 4));
		Assert.Equal(3, Helper.IntStep(0, -1, 4));
	}

	[Fact]
	public void BezierPointsAndDerivativesInWorldSpace()
	{
		Vector3 p0 = Vector3.zero, p1 = new Vector3(2f, 4f, 0f), p2 = new Vector3(4f, 0f, 0f), p3 = new Vector3(8f, 8f, 0f);
		// Quadratic at t = 0.5: 0.25·p0 + 0.5·p1 + 0.25·p2 = (2,2,0). At t = 2 the point stays at
		// p2.
		Assert.Equal(new Vector3(2f, 2f, 0f), Bezier.GetPoint(p0, p1, p2, 0.5f));
		Assert.Equal(p2, Bezier.GetPoint(p0, p1, p2, 2f));
		// The derivative is taken at t = 2 itself: 2(1-t)(p1-p0) + 2t(p2-p1) = (-4,-8,0) +
		// (8,-16,0) = (4,-24,0).
		Assert.Equal(new Vector3(4f, -24f, 0f), Bezier.GetFirstDerivative(p0, p1, p2, 2f));
		// Cubic at t = 0.5: (p0 + 3p1 + 3p2 + p3) / 8 = (26,20,0) / 8 = (3.25,2.5,0). At t = -1
		// the results are those at t = 0: the point is p0 and the derivative is 3(p1-p0) = 3p1.
		Assert.Equal(new Vector3(3.25f, 2.5f, 0f), Bezier.GetPoint(p0, p1, p2, p3, 0.5f));
		Assert.Equal(p0, Bezier.GetPoint(p0, p1, p2, p3, -1f));
		Assert.Equal(3f * p1, Bezier.GetFirstDerivative(p0, p1, p2, p3, -1f));

		BezierCurve curve = LevelScene.Obj("Curve", null, 5f, 1f).AddComponent<BezierCurve>();
		curve.Reset();
		curve.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
		curve.transform.localScale = Vector3.one * 2f;
		// The curve sits at (5,1), is turned 90 degrees about z and scaled by 2, so its results
		// come out in world space; the direction is the velocity (0,6,0) normalised to up.
		Near(new Vector3(5f, 3f, 0f), curve.GetPoint(0f));
		Near(new Vector3(0f, 6f, 0f), curve.GetVelocity(0.5f));
		Near(Vector3.up, curve.GetDirection(0.5f));
	}

	[Fact]
	public void PoolHandsOutFreeInstancesAndEnablesThemWhereAsked()
	{
		GameObject spark = LevelScene.Obj("Spark");
		GameObject g = LevelScene.Obj("Pool");
		g.SetActive(false);
		Pool pool = g.AddComponent<Pool>();
		pool.pooled_objs = new[] { new Pooled { prefab = spark, count = 2, obj_list = new GameObject[0] } };
		// The editor's Create button, pressed before the scene was saved.
		pool.Create();
		g.SetActive(true);

		// Get returns the first inactive instance without enabling it.
		GameObject first = Pool.Get(0);
		Assert.Same(pool.pooled_objs[0].obj_list[0], first);
		Assert.False(first.activeSelf);
		// The first instance is still inactive, so GetEnabled hands it out again, turns it on and
		// moves it to the given position.
		Assert.Same(first, Pool.GetEnabled(0, new Vector3(3f, 4f, 0f), Quaternion.identity));
		Assert.True(first.activeSelf);
		Assert.Equal(new Vector3(3f, 4f, 0f), first.transform.position);
		// With the first instance active, the next free one is the second.
		Assert.Same(pool.pooled_objs[0].obj_list[1], Pool.Get(0));
		Assert.NotNull(Pool.GetEnabled(0, Vector3.zero, Quaternion.identity));
		// Both instances are in use, so GetEnabled returns null; pool index 1 has no entry, so Get
		// returns null too.
		Assert.Null(Pool.GetEnabled(0, Vector3.zero, Quaternion.identity));
		Assert.Null(Pool.Get(1));
	}

	[Fact]
	public void TestControllerWalksAlongTheGroundAndJumps()
	{
		LevelScene.Box("Floor", 0f, -0.5f, 100f, 1f);
		GameObject g = LevelScene.Obj("Controller", null, 0f, 0.5f);
		g.AddComponent<BoxCollider2D>();
		Rigidbody2D rb = g.AddComponent<Rigidbody2D>();
		LevelScene.Obj("Camera", g.transform);
		g.AddComponent<TestController_01>();
		// The body settles on the floor before the axis is set.
		Engine.Run(0.5f);
		Input.SetAxis("H", 1f);
		Engine.Run(1f);
		// Holding "H" for 1 s brings the speed to 9–10 units per second, and the child camera
		// follows the body.
		Assert.InRange(rb.velocity.x, 9f, 10f);
		Assert.True(g.transform.position.x > 5f);
		Assert.True(GameObject.Find("Camera").transform.position.x > 4f);
		Input.SetAxis("H", -1f);
		Engine.Run(1f);
		Assert.InRange(rb.velocity.x, -10f, -9f);

		Press("Jump");
		// A jump gives upward speed; a second press in the air adds none, so the vertical speed is
		// lower than before.
		Assert.True(rb.velocity.y > 1f);
		float vy = rb.velocity.y;
		Press("Jump");
		Assert.True(rb.velocity.y < vy);
	}
}
