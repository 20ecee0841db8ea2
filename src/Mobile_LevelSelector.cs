/*
 * Drives a level-select screen where levels come in sections of nine, and each tLevels slot stands
 * for one level of the current section. Taps, swipes and step inputs move levelIndex, which maps
 * to a slot (meshIndex) and to a section. Crossing into another section reloads per-level flags
 * from PlayerPrefs in SetInfo and snaps the title camera box to the far edge, from where it eases
 * to the new slot. levelIndex, meshIndex and info are shared by every movement method, and
 * progress decides which levels LoadLevel will start.
 */
using System;
using UnityEngine;

public class Mobile_LevelSelector : MonoBehaviour
{
	public Transform[] tLevels;

	public FolderScript[] folders;

	public LevelInfo[] info;

	public LevelInfo indexInfo;

	/// <summary>
	/// The highest selectable index is levelsCount - 1; movement wraps or clamps against it.
	/// </summary>
	public int levelsCount = 54;

	/// <summary>
	/// Read in Awake from the "Progress" key, which gives 0 when absent; levels up to and including
	/// it count as unlocked.
	/// </summary>
	private int progress;

	private int levelIndex;

	/// <summary>
	/// The slot of levelIndex within its section, and the slot whose rotation is reset when the
	/// selection leaves it.
	/// </summary>
	private int meshIndex;

	public UnityEngine.UI.Text itemText;

	public string itemBaseText;

	public GameObject levelsUI;

	public UnityEngine.UI.Text txtSectionName;

	public UnityEngine.UI.Text txtProgress;

	public UnityEngine.UI.Text txtSectionBest;

	public GameObject[] objectsFullSection;

	private RaycastHit hit;

	private void OnEnable()
	{
		// Handlers are added here and removed in OnDisable, so each enable and disable pair leaves
		// exactly one subscription.
		Reset_InputHelper.hStep += this.SimpleNext;
		Reset_InputHelper.vStep += this.SimpleNextSection;
		SwipeDetection.OnSwipe += this.Swipe;

		// The base label is captured once, before UpdateItemText first appends the "section-slot"
		// suffix; a later enable may find that suffix still on the label.
		if (string.IsNullOrEmpty(this.itemBaseText))
		{
			this.itemBaseText = this.itemText.text;
		}
		this.levelIndex = this.progress;
		this.meshIndex = this.GetMeshIndex(this.levelIndex);
		this.SetInfo();
		// Each enable restarts at the furthest unlocked level, with the box placed left of slot 0
		// so it eases in from that side.
		Vector3 startPos = this.tLevels[0].position + Vector3.left * 20f;
		Mobile_TitleCamera.instance.Reset(startPos);
		this.Next(0);
	}

	private void OnDisable()
	{
		Reset_InputHelper.hStep -= this.SimpleNext;
		Reset_InputHelper.vStep -= this.SimpleNextSection;
		SwipeDetection.OnSwipe -= this.Swipe;

		// Clears the tilt on the selected slot; NewTargetPos with zero snaps the camera box to the
		// origin rather than easing it.
		this.tLevels[this.meshIndex].rotation = Quaternion.identity;
		Mobile_TitleCamera.instance.NewTargetPos(Vector3.zero);
	}

	private void Awake()
	{
		this.progress = PlayerPrefs.GetInt("Progress");
		this.levelIndex = this.progress;
		this.meshIndex = this.GetMeshIndex(this.levelIndex);
	}

	/// <summary>
	/// Slot within a section: level mod 9, e.g. 22 gives 22 - 2*9 = 4. Floor keeps negatives in range:
	/// -1 gives 8.
	/// </summary>
	private int GetMeshIndex(int level)
	{
		level -= Mathf.FloorToInt(level / 9f) * 9;
		return level;
	}

	/// <summary>
	/// Fills folders in step with tLevels, so folders[i] is the FolderScript on slot i; a slot
	/// without one leaves a null entry.
	/// </summary>
	public void FindAllFolders()
	{
		this.folders = new FolderScript[this.tLevels.Length];
		for (int i = 0; i < this.tLevels.Length; i++)
		{
			this.folders[i] = this.tLevels[i].GetComponent<FolderScript>();
		}
	}

	public void Swipe(Vector2 swipeDir)
	{
		// Vertical swipes are ignored and a zero vector counts as a tap. Direction is inverted: a
		// right swipe (x = 1) calls SimpleNext(-1) and moves to the previous level.
		if (swipeDir == Vector2.up || swipeDir == Vector2.down)
		{
			return;
		}
		if (swipeDir == Vector2.zero)
		{
			this.Select();
		}
		else
		{
			int direction = Mathf.RoundToInt(swipeDir.x);
			this.SimpleNext(-direction);
		}
	}

	public void LoadLevel(int levelToLoad = 1)
	{
		// Only unlocked levels start; the camera target moves past the last slot, and the glitch
		// receives levelIndex + 2, e.g. 2 for level 0.
		if (this.levelIndex <= this.progress)
		{
			Vector3 targetPos = this.tLevels[this.tLevels.Length - 1].position + Vector3.right * 20f;
			Mobile_TitleCamera.instance.targetPos = targetPos;
			TitleCameraBG.instance.StartGlitch(true, this.levelIndex + 2);
			this.levelsUI.SetActive(false);
		}
	}

	public void FullGameSpeedrun()
	{
		// Resets the shared speedrun counters and loads scene 2 without using the selected level.
		Reset_GameManager.gameState = 1;
		Reset_GameManager.speedrunTime = 0f;
		Reset_GameManager.speedrunIndex = 0;
		Reset_GameManager.srSectionIndex = 6;
		LoadingScreenManager.LoadScene(2, false);
	}

	public void Select()
	{
		Ray ray;
		// Uses the first touch, or the mouse position when no touch is active.
		if (Input.touchCount == 0)
		{
			ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		}
		else
		{
			ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
		}
		if (Physics.Raycast(ray, out this.hit, 100f))
		{
			for (int i = 0; i < this.tLevels.Length; i++)
			{
				// A hit moves the selection only one step toward the tapped slot: from slot 2,
				// tapping slot 6 calls Next(1) and lands on slot 3. Tapping the selected slot does
				// nothing.
				if (this.hit.transform == this.tLevels[i] && this.meshIndex != i)
				{
					if (i > this.meshIndex)
					{
						this.Next(1);
					}
					else
					{
						this.Next(-1);
					}
					break;
				}
			}
		}
	}

	public void SimpleNextSection(int sign)
	{
		int nextIndex = this.levelIndex;
		int oldSection = Mathf.FloorToInt(nextIndex / 9f);
		nextIndex += sign * 9;
		int newSection = Mathf.FloorToInt(nextIndex / 9f);
		// Past either end the index wraps to the other end rather than keeping the slot: with 54
		// levels, stepping back a section from level 4 gives -5 and so level 53.
		if (nextIndex < 0)
		{
			this.levelIndex = this.levelsCount - 1;
		}
		else if (nextIndex > this.levelsCount - 1)
		{
			this.levelIndex = 0;
		}
		else
		{
			this.levelIndex = nextIndex;
		}
		if (nextIndex - oldSection * 9 == 8 || nextIndex - oldSection * 9 == 0)
		{
			SwipeDetection.instance.BreakSwipe();
		}
		Vector3 camPos = Vector3.zero;
		// Sections are compared on the unwrapped index, so -5 counts as section -1 and the box
		// starts right of the last slot.
		if (newSection < oldSection)
		{
			camPos = this.tLevels[this.tLevels.Length - 1].position + Vector3.right * 20f;
		}
		else if (newSection > oldSection)
		{
			camPos = this.tLevels[0].position - Vector3.right * 20f;
		}
		// Only a section change rebuilds info, which CheckFolders below reuses.
		if (camPos != Vector3.zero)
		{
			this.SetInfo();
			Mobile_TitleCamera.instance.Reset(camPos);
		}
		// The old slot's rotation must be cleared before meshIndex moves to the new slot.
		this.tLevels[this.meshIndex].rotation = Quaternion.identity;
		this.meshIndex = this.GetMeshIndex(this.levelIndex);
		Mobile_TitleCamera.instance.NewTargetPos(this.tLevels[this.meshIndex].position);
		this.UpdateItemText(false);
		this.CheckFolders();
	}

	public void SimpleNext(int sign)
	{
		int nextIndex = this.levelIndex;
		int oldSection = Mathf.FloorToInt(nextIndex / 9f);
		nextIndex += sign;
		int newSection = Mathf.FloorToInt(nextIndex / 9f);
		// Wraps as SimpleNextSection does: from level 53 with 54 levels, +1 gives 54 and so level
		// 0; section 6 is above 5, so the box enters from left of slot 0.
		if (nextIndex < 0)
		{
			this.levelIndex = this.levelsCount - 1;
		}
		else if (nextIndex > this.levelsCount - 1)
		{
			this.levelIndex = 0;
		}
		else
		{
			this.levelIndex = nextIndex;
		}
		// Reaching slot 0 or 8 of the old section ends the current swipe, e.g. 16 + 1 = 17 and 17
		// - 9 = 8.
		if (nextIndex - oldSection * 9 == 8 || nextIndex - oldSection * 9 == 0)
		{
			SwipeDetection.instance.BreakSwipe();
		}
		Vector3 camPos = Vector3.zero;
		if (newSection < oldSection)
		{
			camPos = this.tLevels[this.tLevels.Length - 1].position + Vector3.right * 20f;
		}
		else if (newSection > oldSection)
		{
			camPos = this.tLevels[0].position - Vector3.right * 20f;
		}
		if (camPos != Vector3.zero)
		{
			this.SetInfo();
			Mobile_TitleCamera.instance.Reset(camPos);
		}
		this.tLevels[this.meshIndex].rotation = Quaternion.identity;
		this.meshIndex = this.GetMeshIndex(this.levelIndex);
		Mobile_TitleCamera.instance.NewTargetPos(this.tLevels[this.meshIndex].position);
		this.UpdateItemText(false);
		this.CheckFolders();
	}

	public void Next(int sign, bool section = false, Vector3 camPos = default(Vector3))
	{
		// A zero sign only re-aims the camera and label at the current slot, leaving info and
		// rotations alone.
		if (sign == 0)
		{
			this.meshIndex = this.GetMeshIndex(this.levelIndex);
			Mobile_TitleCamera.instance.NewTargetPos(this.tLevels[this.meshIndex].position);
			this.UpdateItemText(false);
		}
		else
		{
			int nextIndex = this.levelIndex;
			int currentSection = Mathf.FloorToInt(this.levelIndex / 9f);
			// In section mode a step first jumps to the edge slot of the current section and
			// crosses it only when already there: from level 12 (slot 3) sign 1 gives 17, then 17
			// gives 18 with the caller's camPos. A jump inside the section clears camPos, so
			// nothing reloads.
			if (!section)
			{
				nextIndex += sign;
			}
			else if (sign > 0)
			{
				if (nextIndex - currentSection * 9 == 8)
				{
					nextIndex++;
				}
				else
				{
					camPos = default(Vector3);
					nextIndex = currentSection * 9 + 8;
				}
			}
			else if (nextIndex - currentSection * 9 == 0)
			{
				nextIndex--;
			}
			else
			{
				camPos = default(Vector3);
				nextIndex = currentSection * 9;
			}
			// Unlike the Simple methods, this clamps instead of wrapping, and it returns early
			// when the index is unchanged.
			if (nextIndex > this.levelsCount - 1)
			{
				nextIndex = this.levelsCount - 1;
			}
			if (nextIndex < 0)
			{
				nextIndex = 0;
			}
			if (this.levelIndex != nextIndex)
			{
				this.levelIndex = nextIndex;
			}
			else
			{
				return;
			}
			this.tLevels[this.meshIndex].rotation = Quaternion.identity;
			this.meshIndex = this.GetMeshIndex(this.levelIndex);
			if (camPos != default(Vector3))
			{
				this.SetInfo();
				Mobile_TitleCamera.instance.Reset(camPos);
			}
			Mobile_TitleCamera.instance.NewTargetPos(this.tLevels[this.meshIndex].position);
			this.UpdateItemText(false);
			this.CheckFolders();
		}
	}

	private void UpdateItemText(bool nextSection = false)
	{
		// Section and slot are counted from 1: level 22 gives " 3-5".
		string suffix = " " + (Mathf.FloorToInt(this.levelIndex / 9f) + 1).ToString() + "-" + (this.meshIndex + 1).ToString();
		this.itemText.text = this.itemBaseText + suffix;
	}

	private void SetInfo()
	{
		// Rebuilds info for the section containing levelIndex and refreshes every folder; info
		// needs an entry for each tLevels slot.
		this.info = new LevelInfo[9];
		int targetsReached = 0;
		int keySetsCollected = 0;
		for (int i = 0; i < this.tLevels.Length; i++)
		{
			this.info[i] = new LevelInfo();
			int level = Helper.FirstSectionIndex(levelIndex) + i;
			string targetTimeKey = "TargetTimeReached_l" + level;
			string allKeysKey = "AllKeysCollected_l" + level;
			bool targetTimeReached = PlayerPrefs.GetInt(targetTimeKey) == 1;
			bool allKeysCollected = PlayerPrefs.GetInt(allKeysKey) == 1;
			if (targetTimeReached)
			{
				this.info[i].targetTimeReached = true;
				targetsReached++;
			}
			if (allKeysCollected)
			{
				this.info[i].allKeysCollected = true;
				keySetsCollected++;
			}
			if (level <= this.progress)
			{
				this.info[i].locked = false;
			}
			if (level == this.levelIndex)
			{
				this.folders[i].ChangeState(this.info[i], true);
			}
			else
			{
				this.folders[i].ChangeState(this.info[i], false);
			}
		}
		// Each slot adds up to two flags, so 18 is the maximum: 5 targets plus 4 key sets gives
		// round(9 / 18 * 100) = 50%.
		float sectionPercent = 0f;
		if (targetsReached + keySetsCollected > 0)
		{
			sectionPercent = Mathf.RoundToInt((targetsReached + keySetsCollected) / 18f * 100f);
		}
		this.txtSectionName.text = Main.strings[18] + (Helper.SectionIndex(levelIndex) + 1).ToString();
		this.txtProgress.text = sectionPercent + "%";
		string speedrunKey = "Speedrun" + Helper.SectionIndex(levelIndex).ToString();
		// An unset key reads as 0.
		float sectionBest = PlayerPrefs.GetFloat(speedrunKey);
		this.txtSectionBest.text = Helper.FormatTime(sectionBest);
	}

	/// <summary>
	/// Shows or hides every object in objectsFullSection together.
	/// </summary>
	private void FullSection(bool unlocked)
	{
		for (int i = 0; i < this.objectsFullSection.Length; i++)
		{
			this.objectsFullSection[i].SetActive(unlocked);
		}
	}

	private void CheckFolders()
	{
		// Re-applies the cached info with the new highlight without rereading PlayerPrefs, so
		// callers run SetInfo first when the section changes.
		for (int i = 0; i < this.tLevels.Length; i++)
		{
			int level = Helper.FirstSectionIndex(levelIndex) + i;
			if (level == this.levelIndex)
			{
				this.folders[i].ChangeState(this.info[i], true);
			}
			else
			{
				this.folders[i].ChangeState(this.info[i], false);
			}
		}
	}
}
