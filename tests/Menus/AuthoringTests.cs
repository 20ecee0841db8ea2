/*
 * Calls the editor-side setup methods of LevelSetup, Menu, Reset_MenuUI, Pool and LocalizeMe on
 * freshly made objects. It checks the children, fields and components each call leaves behind.
 * Most components are made with Edit, on an inactive object, so only the called methods change
 * them. Each test chains several calls on one object, and every assertion reads the state the
 * earlier calls built.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LevelScene;

// The calls the editor makes, on objects as the inspector leaves them (serialized arrays empty, not null).
public class AuthoringTests : GameTest
{
	// In the editor no Awake or OnEnable runs: the component sits on an inactive object.
	static T Edit<T>(string name) where T : Component
	{
		GameObject g = Obj(name);
		// Deactivating the object before AddComponent keeps Awake from running when the component
		// is added.
		g.SetActive(false);
		return g.AddComponent<T>();
	}

	static string[] Names(Transform t)
	{
		// Child names in sibling order, so the tests check both which children exist and in what
		// order.
		return t.Cast<Transform>().Select(c => c.name).ToArray();
	}

	[Fact]
	public void LevelSetupBuildsBordersAlignsStartAndGroupsObjects()
	{
		// The floor's top is at y = 0 between x = -10 and x = 10; it is the only ground for
		// AlignToGround below.
		Box("Floor", 0f, -0.5f, 20f, 1f);
		LevelSetup setup = Edit<LevelSetup>("Setup");
		setup.playerStartPoint = new Vector3(3f, 5f, 0f);
		// Creates Start and Finish children; only Finish is marked finish and has a trigger
		// collider.
		setup.AddComponents();
		Assert.Equal(new[] { "Start", "Finish" }, Names(setup.transform));
		Assert.True(!setup.startScript.finish && setup.finishScript.finish && setup.finishCollider.isTrigger);
		Assert.Equal(new Vector2(4f, 8f), setup.startCollider.size);
		setup.finish_b = new Vector3(4f, 10f, 0.1f);
		setup.RecreateLines();
		Assert.Equal(new Vector2(6f, 3f), setup.finishCollider.offset);
		Assert.Equal(new Vector2(4f, 14f), setup.finishCollider.size);
		// (3, 5) lies above the floor, so it drops to the floor top at y = 0. (30, 5) lies past
		// the floor's end at x = 10 and is left unchanged.
		setup.AlignToGround();
		Assert.Equal(new Vector3(3f, 0f, 0f), setup.playerStartPoint);
		setup.playerStartPoint = new Vector3(30f, 5f, 0f);
		setup.AlignToGround();
		Assert.Equal(new Vector3(30f, 5f, 0f), setup.playerStartPoint);

		GameObject crate = Obj("Crate"), hill = Obj("Hill"), player = Obj("Player");
		hill.isStatic = true;
		player.tag = "Player";
		foreach (GameObject g in new[] { crate, hill, player }) Obj("Part", g.transform);
		Transform rig = Obj("CameraRig", player.transform).transform;
		Obj("Camera", rig);
		// Plain objects go under Objects and static ones under Background. The Player, its camera
		// rig and the Floor keep their parents.
		setup.OrganizeObjects();
		Assert.Equal("Objects", crate.transform.parent.name);
		Assert.Equal("Background", hill.transform.parent.name);
		Assert.Null(player.transform.parent);
		Assert.Same(player.transform, rig.parent);
		Assert.Null(GameObject.Find("Floor").transform.parent);
	}

	[Fact]
	public void MenuSetupBuildsItemsFrameAndDialogThenEditsThem()
	{
		GameObject g = Obj("Menu", Obj("Canvas").transform);
		g.AddComponent<RectTransform>();
		Menu menu = g.AddComponent<Menu>();
		menu.items = new Text[0];
		menu.itemsData = new MenuItemData[0];
		// Setup on an empty menu makes it the active UI, adds a vertical layout and creates one
		// Item plus Frame and ConfirmDialog.
		menu.Setup();
		Assert.Same(menu, UIManager.activeUI);
		Assert.NotNull(menu.GetComponent<VerticalLayoutGroup>());
		Assert.Equal(new[] { "Item", "Frame", "ConfirmDialog" }, Names(g.transform));
		menu.AddItem("Options");
		// InsertItem(0) copies item 0 into the slot after it with *copy appended, pushing Options
		// to the end.
		menu.InsertItem(0);
		Assert.Equal(new[] { "Item", "Item*copy", "Options" }, menu.itemsName);
		menu.DeleteItem(2);
		menu.itemsName[1] = "Back";
		// RefreshNames copies itemsName onto the child objects and the item texts.
		menu.RefreshNames();
		Assert.Equal(new[] { "Item", "Back", "Frame", "ConfirmDialog" }, Names(g.transform));
		Assert.Equal("Back", menu.items[1].text);
		menu.SwitchMenuType();
		Assert.NotNull(menu.GetComponent<HorizontalLayoutGroup>());
		// Reset removes every child, empties items and drops the layout group.
		menu.Reset();
		Assert.Equal(0, g.transform.childCount);
		Assert.Empty(menu.items);
		Assert.Null(menu.GetComponent<HorizontalLayoutGroup>());
	}

	[Fact]
	public void MenuUISetupNamesItemsAndMovesDeletesClonesAndAdds()
	{
		Reset_MenuUI menu = Edit<Reset_MenuUI>("Menu");
		menu.items = new ItemTouch[0];
		foreach (string n in new[] { "A", "B", "C" }) Child<Text>(n, menu.transform);
		// With no items yet, Setup builds one item for each existing Text child and names each one
		// unnamed.
		menu.Setup();
		Assert.Equal(new[] { "unnamed", "unnamed", "unnamed" }, Names(menu.transform));
		string[] names = { "Play", "Options", "Quit" };
		for (int i = 0; i < 3; i++) menu.items[i].name = names[i];
		// A second Setup copies the item names onto the children and writes them in upper case
		// into the texts.
		menu.Setup();
		Assert.Equal(names, Names(menu.transform));
		Assert.Equal("OPTIONS", menu.items[1].itemText.text);

		// The order starts as Play, Options, Quit. MoveItem(0) with no direction moves Play down,
		// giving Options, Play, Quit; MoveItem(2, -1) then moves Quit up, giving Options, Quit,
		// Play.
		menu.MoveItem(0);
		menu.MoveItem(2, -1);
		Assert.Equal(new[] { "Options", "Quit", "Play" }, Names(menu.transform));
		Assert.Equal(new[] { "Options", "Quit", "Play" }, menu.items.Select(i => i.itemText.name));
		menu.DeleteItem(1);
		Assert.Equal(new[] { "Options", "Play" }, Names(menu.transform));
		menu.items[1].keyName = "MusicVolume";
		// The clone goes right after its source as a separate item with the same keyName and its
		// own child object.
		menu.CloneItem(1);
		Assert.Equal(new[] { "Options", "Play", "Play" }, menu.items.Select(i => i.name));
		Assert.NotSame(menu.items[1], menu.items[2]);
		Assert.Equal("MusicVolume", menu.items[2].keyName);
		Assert.Equal(new[] { "Options", "Play", "Play" }, Names(menu.transform));
		Assert.Same(menu.transform.GetChild(2), menu.items[2].itemTransform);
		// AddNewItem(1) inserts at index 1, and each item's transform stays at the sibling index
		// that matches its slot.
		menu.AddNewItem(1);
		Assert.Equal(new[] { "Options", "New Menu Item", "Play", "Play" }, menu.items.Select(i => i.name));
		Assert.Equal(Enumerable.Range(0, 4).Select(i => menu.transform.GetChild(i)), menu.items.Select(i => (Transform)i.itemTransform));
		Assert.Equal("NEW MENU ITEM", menu.items[1].itemText.text);
	}

	[Fact]
	public void PoolCreatesFreshInstancesClearsAndResizes()
	{
		Pool pool = Edit<Pool>("Pool");
		pool.pooled_objs = new[] { new Pooled { prefab = Obj("Shot"), count = 2, obj_list = new GameObject[0] } };
		// A second Create destroys the first batch, which Unity's == then reports as null, and
		// makes count fresh inactive clones.
		pool.Create();
		GameObject[] first = pool.pooled_objs[0].obj_list;
		pool.Create();
		GameObject[] shots = pool.pooled_objs[0].obj_list;
		Assert.True(first.All(o => o == null));
		Assert.True(shots.All(o => o != null && !o.activeSelf && o.name == "Shot(Clone)"));

		// AddOrDelete(1) appends one empty slot; AddOrDelete(-1) below removes the last slot and
		// destroys its instance.
		pool.AddOrDelete(1);
		Assert.Null(pool.pooled_objs[1]);
		pool.pooled_objs[1] = new Pooled { prefab = Obj("Spark"), obj_list = new GameObject[0] };
		pool.Create();
		GameObject spark = pool.pooled_objs[1].obj_list[0];
		// Clear destroys the instances but keeps the list at its count, filled with two nulls.
		pool.Clear(0);
		Assert.True(shots.All(o => o == null));
		Assert.Equal(new GameObject[2], pool.pooled_objs[0].obj_list);
		pool.AddOrDelete(-1);
		Assert.True(spark == null);
		Assert.Single(pool.pooled_objs);
	}

	[Fact]
	public void LocalizeMeFindsAllTextsKeepingExistingLines()
	{
		LocalizeMe panel = Edit<LocalizeMe>("Panel");
		LocalizeLine first = panel.lines[0] = new LocalizeLine();
		Child<Text>("Title", panel.transform);
		Text body = Child<Text>("Body", Obj("Group", panel.transform).transform);
		body.text = "World";
		body.gameObject.SetActive(false);
		// The search reaches nested and inactive Texts, keeps the line already at slot 0, and
		// names each new line after its text.
		panel.FindAllTexts();
		Assert.Same(first, panel.lines[0]);
		Assert.Same(body, panel.lines[1].text);
		Assert.Equal("World", panel.lines[1].name);
		panel.lines[1].index = 17;
		Child<Text>("Footer", panel.transform).text = "End";
		// A second search keeps the edits on lines already found and appends only the new Footer.
		panel.FindAllTexts();
		Assert.Equal(17, panel.lines[1].index);
		Assert.Equal("End", panel.lines[2].name);
	}
}
