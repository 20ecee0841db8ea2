/*
 * Builds small title scenes to test Reset_Controls, the menu tips, SwipeTip and MessageScript
 * through simulated input and elapsed time. Scene registers the build action as scene 1 and loads
 * it briefly. The tests then read sprites, texts, alpha values and positions after fixed runs of
 * Engine time, so the waits encode how long each transition takes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;
using static LevelScene;

public class ControlsTipsTests : GameTest
{
	static void Scene(System.Action build)
	{
		SceneManager.AddScene(1, "Title", build);
		// Only 0.02 s of load time, so each test starts right after the scene is built.
		Load(1, 0.02f);
	}

	[Fact]
	public void ControlsViewerStepsSchemesWithAGlitchAndEscapeGoesBack()
	{
		TitleCameraBG bg = null;
		GameObject menu = null;
		Reset_Controls c = null;
		Scene(() =>
		{
			Obj("InputHelper").AddComponent<Reset_InputHelper>();
			bg = TitleTests.Letters();
			menu = Obj("MainMenu");
			c = Obj("Controls").AddComponent<Reset_Controls>();
			c.cg = c.gameObject.AddComponent<CanvasGroup>();
			c.imageControls = Child<Image>("Scheme", c.transform);
			c.shemes = new Sprite[3];
			for (int i = 0; i < 3; i++) c.shemes[i] = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
			c.previous = menu;
			// Built inactive so the controls view starts only when the test enables it, as a menu
			// switch would.
			c.gameObject.SetActive(false);
		});

		menu.SetActive(false);
		c.gameObject.SetActive(true);
		// 0.6 s lets the opening transition settle before any step.
		Engine.Run(0.6f);
		Assert.Same(c.shemes[0], c.imageControls.sprite);
		Assert.Equal(1f, c.cg.alpha);
		// Stepping left from scheme 0 wraps to the last scheme, 2, and the group fades below 0.1
		// during the glitch.
		OlderMenuTests.Step("Horizontal", -1f);
		Assert.Same(c.shemes[2], c.imageControls.sprite);
		Assert.True(c.cg.alpha < 0.1f);
		// A second step during the glitch is ignored.
		OlderMenuTests.Step("Horizontal", -1f);
		Assert.Same(c.shemes[2], c.imageControls.sprite);
		Engine.Run(0.6f);
		// After the glitch, at least one logo letter has its _Color set to blue.
		Assert.Contains(bg.rend, r => { MaterialPropertyBlock b = new MaterialPropertyBlock(); r.GetPropertyBlock(b); return b.GetColor("_Color") == Color.blue; });
		// Stepping right from 2 wraps back to 0.
		OlderMenuTests.Step("Horizontal", 1f);
		Assert.Same(c.shemes[0], c.imageControls.sprite);

		Engine.Run(0.6f);
		OlderMenuTests.Step("Horizontal", 1f);
		Press("Escape");
		Assert.True(menu.activeSelf);
		Assert.False(c.gameObject.activeSelf);
		// Reopening starts again at scheme 0, although the view was closed on scheme 1.
		c.gameObject.SetActive(true);
		Assert.Same(c.shemes[0], c.imageControls.sprite);
		Assert.True(Debug.errors.Count == 0, string.Join("\n", Debug.errors));
	}

	[Fact]
	public void TipsShowTheirLocalizedTextsAndSlideInAndOut()
	{
		MainMenuTip tip = null, other = null;
		TutorialTip tutorial = null;
		HelpNote note = null;
		Scene(() =>
		{
			Obj("Main").AddComponent<Main>();
			tip = Obj("Tip").AddComponent<MainMenuTip>();
			tip.gameObject.AddComponent<RectTransform>();
			tip.tipText = Child<Text>("Text", tip.transform);
			tutorial = Obj("Tutorial").AddComponent<TutorialTip>();
			tutorial.tipText = tutorial.gameObject.AddComponent<Text>();
			other = Obj("Other").AddComponent<MainMenuTip>();
			other.tipText = other.gameObject.AddComponent<Text>();
			other.tipText.text = "Own text";
			other.localizationIndex = 99;
			note = Obj("Note").AddComponent<HelpNote>();
			note.gameObject.AddComponent<RectTransform>();
		});
		// Tip texts join their lines with the platform newline.
		string nl = System.Environment.NewLine;
		Assert.Equal("←/→ - choose a level, ↑/↓ - change the section" + nl + "Z - start the level", tip.tipText.text);
		Assert.Equal("Jump off walls to climb higher" + nl + "R - restart the level", tutorial.tipText.text);
		Assert.Equal("Own text", other.tipText.text);
		Assert.Same(note.transform, HelpNote.noteTransform);
		// Tips start 128 units below their place and slide up to 0.
		Assert.Equal(-128f, tip.t.localPosition.y);

		Engine.Run(2.5f);
		Assert.Equal(0f, Mathf.Round(tip.t.localPosition.y));
		Assert.Equal(0f, Mathf.Round(other.t.localPosition.y));
		// other slides out after ForceOut while tip stays put; tip leaves on its own somewhere
		// between 10.5 and 13.5 s after the scene loaded.
		other.ForceOut();
		Engine.Run(8f);
		Assert.Equal(-128f, Mathf.Round(other.t.localPosition.y));
		Assert.Equal(0f, Mathf.Round(tip.t.localPosition.y));
		Engine.Run(3f);
		Assert.Equal(-128f, Mathf.Round(tip.t.localPosition.y));
	}

	[Fact]
	public void SwipeTipActsOnlyOnASwipeItsWayAndNotOnADragBegunBefore()
	{
		int right = 0, left = 0;
		SwipeTip tip = null;
		Scene(() =>
		{
			Obj("Swipe").AddComponent<SwipeDetection>();
			tip = Obj("SwipeTip").AddComponent<SwipeTip>();
			tip.t = tip.gameObject.AddComponent<RectTransform>();
			tip.t.sizeDelta = new Vector2(200f, 40f);
			tip.tHandle = Child<Image>("Handle", tip.transform).rectTransform;
			tip.maskImage = Child<Image>("Mask", tip.transform);
			tip.tipText = Child<Text>("Text", tip.transform);
			tip.cg = tip.gameObject.AddComponent<CanvasGroup>();
			tip.onSwipeRight = new UnityEngine.Events.UnityEvent();
			tip.onSwipeLeft = new UnityEngine.Events.UnityEvent();
			tip.onSwipeRight.AddListener(() => right++);
			tip.onSwipeLeft.AddListener(() => left++);
		});
		Engine.Run(1f);
		Assert.Equal("CONTINUE", tip.tipText.text);
		Assert.InRange(tip.maskImage.fillAmount, 0.9f, 1f);
		// The handle follows the mask fill across the 200-wide tip: fill × 200.
		Assert.Equal(tip.maskImage.fillAmount * 200f, tip.tHandle.anchoredPosition.x, 3);

		// While reverse is off, a left swipe does nothing.
		Swipe(-100f);
		Assert.Equal(0, right + left);
		Swipe(100f);
		Assert.Equal(1, right);

		tip.gameObject.SetActive(false);
		tip.reverse = true;
		// The object is enabled only after the press frame, so the drag began before the tip was
		// active, and the tip ignores it.
		Swipe(-200f, () => tip.gameObject.SetActive(true));
		Engine.Run(0.5f);
		Assert.Equal(0, left);
		Assert.Equal("RESTART", tip.tipText.text);
		// In reverse the handle is measured from the other side, (1 − fill) × 200, and the text
		// reads RESTART.
		Assert.Equal((1f - tip.maskImage.fillAmount) * 200f, tip.tHandle.anchoredPosition.x, 3);
		// In reverse a right swipe is ignored and a left swipe fires onSwipeLeft.
		Swipe(100f);
		Swipe(-100f);
		Assert.Equal(1, right);
		Assert.Equal(1, left);
	}

	static void Swipe(float dx, System.Action pressed = null)
	{
		// Press, move by dx and release over three frames; pressed runs between the press frame
		// and the move.
		Input.SetMouse(new Vector3(300f, 300f, 0f));
		Input.SetButton("Mouse0", true);
		Engine.Frame();
		if (pressed != null) pressed();
		Input.SetMouse(new Vector3(300f + dx, 300f, 0f));
		Engine.Frame();
		Input.SetButton("Mouse0", false);
		Engine.Frame();
	}

	[Fact]
	public void MessageTypesEachTextALetterAtATimeWhenActivated()
	{
		MessageScript msg = null;
		Scene(() =>
		{
			msg = Obj("Message").AddComponent<MessageScript>();
			msg.gameObject.AddComponent<Text>();
			msg.texts = new[] { "Hi", "Go" };
		});
		// Activate shows the first letter at once and the whole word within 0.15 s. The second
		// text begins within about 1.1 s more.
		msg.gameObject.SendMessage("Activate");
		Text text = msg.GetComponent<Text>();
		Assert.Equal("H", text.text);
		Engine.Run(0.15f);
		Assert.Equal("Hi", text.text);
		Engine.Run(1.1f);
		Assert.Equal("G", text.text);
		Engine.Run(0.15f);
		Assert.Equal("Go", text.text);
	}
}
