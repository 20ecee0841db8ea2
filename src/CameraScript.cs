/*
 * Runs a follow-camera rig and the scene's color and time effects. Start picks a section palette,
 * reads the camera limits, sizes the viewport, detaches the rig root rt from the player and slides
 * the view in with Fade_In. Each LateUpdate then eases time scale, shake and colors, moves rt
 * toward the player or target within the limits, jitters the child transforms, and publishes
 * colors as global shader values. Leaving the limits sideways raises left or right and loads a
 * level once, while wait blocks repeats; leaving them vertically kills the player. Static fields
 * share mode, shake, colors and player references with other scripts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using System.Collections;
using System;

public class CameraScript : MonoBehaviour
{
	/// <summary>
	/// Smart follows the player's position; NP frames target at size 12; Teleport frames target at
	/// size 10 and forces slow motion while target is more than one unit from t.
	/// </summary>
	public enum FollowMode
	{
		Smart,
		Teleport,
		NP
	}

	public delegate void LimitPassed();

	public static CameraScript.FollowMode mode;

	public Camera cam;

	public Camera back_cam;

	public PlayerScript ps;

	/// <summary>
	/// Lower-left corner of the camera area; limit_b is the upper-right corner. Both bound the view
	/// clamp, the level-exit checks and the kill checks.
	/// </summary>
	private Vector2 limit_a;

	private Vector2 limit_b;

	public Transform t;

	public Transform rt;

	public Transform back_cam_t;

	private Vector3 rt_pos;

	public static CameraScript instance;

	/// <summary>
	/// True while a viewport slide runs or a level load has been started; it stops the exit check
	/// from starting a second load.
	/// </summary>
	private bool wait;

	private float lx;

	private float ly;

	/// <summary>
	/// Set to rect_y * 0.8. Dividing ort_size by it gives the horizontal clamp margin: with rect_y
	/// 1 and ort_size 20, the margin is 25 units.
	/// </summary>
	private float aspect;

	private float timeWarp;

	/// <summary>
	/// Chosen once in Start; the rig tilts toward this angle while the player is dead or the game
	/// is paused.
	/// </summary>
	private float death_angle;

	private float t_angle_z;

	public float x;

	public float y;

	public float smooth;

	public static float ortSize;

	/// <summary>
	/// Shake amplitude. Camera offsets are random in ±shakeMgt/16 units and back-camera angles in
	/// ±shakeMgt/8 degrees.
	/// </summary>
	public static float shakeMgt;

	public static GameObject playerObject;

	public static Transform target;

	public static Transform player;

	/// <summary>
	/// Respawn point, set at Start to the player's position; Repeat moves the player back here.
	/// </summary>
	public static Vector3 cp_pos;

	public Blur pauseBlur;

	/// <summary>
	/// Viewport height fraction; rect_y_offset centres it vertically. With pixelHeight 800 the
	/// height is 0.75 and the offset 0.125; with pixelHeight 1200, 0.5 is clamped up to 0.6 and the
	/// offset is 0.2.
	/// </summary>
	private float rect_y;

	private float rect_y_offset;

	public int color_pallete;

	private int levelIndex;

	private int sectionIndex;

	/// <summary>
	/// Current blended colors. They ease toward sc each LateUpdate and are pushed to both cameras
	/// and to the shader globals.
	/// </summary>
	public static Color cAir;

	public static Color cFar;

	public static Color cNear;

	public static Color cLight;

	public static SectionColors sc;

	/// <summary>
	/// Indexed by section index; an index past the end falls back to entry 0.
	/// </summary>
	public SectionColors[] sColors = new SectionColors[7];

	private Material m;

	public float temp_ort_size = 16f;

	private Color32[] colors;

	public float ort_size;

	/// <summary>
	/// While above zero, timeScale eases toward 0.1. It drains at 2 per unscaled second, so a value
	/// of 1 lasts about half a second.
	/// </summary>
	public static float time_warp;

	private int trophyID = 59974;

	/// <summary>
	/// Pose values computed during LateUpdate and written to the transforms together near its end.
	/// </summary>
	private Vector3 new_t_pos;

	private Vector3 new_rt_pos;

	private Vector3 new_rt_angles;

	private Vector3 new_bc_pos;

	private Vector3 new_bc_angles;

	public static event CameraScript.LimitPassed left;

	public static event CameraScript.LimitPassed right;

	private void Awake()
	{
		CameraScript.instance = this;
	}

	private void Start()
	{
		this.levelIndex = SceneManager.GetActiveScene().buildIndex;
		this.sectionIndex = Helper.SectionIndex(this.levelIndex - 2);
		if (this.sectionIndex < this.sColors.Length)
		{
			CameraScript.sc = this.sColors[this.sectionIndex];
		}
		else
		{
			CameraScript.sc = this.sColors[0];
		}
		this.color_pallete = 1;
		Time.timeScale = 1f;
		// 15 to 30 degrees with a random sign; Mathf.Sign returns 1 for exactly 0.
		this.death_angle = UnityEngine.Random.Range(15f, 30f) * Mathf.Sign(UnityEngine.Random.Range(-1f, 1f));
		if (!this.t)
		{
			this.t = base.transform;
		}
		if (this.t.root && !this.rt)
		{
			this.rt = this.t.parent;
		}
		// Small random tilt of the back camera's parent, at most 1.25 degrees on x and y.
		this.back_cam_t.parent.localEulerAngles = new Vector3(UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(-5f, 5f), 0f) / 4f;
		if (LevelSetup.instance == null)
		{
			// Without LevelSetup, objects named Left_Down and Right_Up must exist in the scene.
			this.limit_a = GameObject.Find("Left_Down").transform.position;
			this.limit_b = GameObject.Find("Right_Up").transform.position;
		}
		else
		{
			this.limit_a = LevelSetup.instance.camLimit_a;
			this.limit_b = LevelSetup.instance.camLimit_b;
		}
		if (!IntroScript.tablet)
		{
			this.rect_y = Mathf.Clamp(600f / this.cam.pixelHeight, 0.6f, 1f);
			this.rect_y_offset = (1f - this.rect_y) / 2f;
		}
		else
		{
			this.rect_y = Mathf.Clamp(600f / this.cam.pixelHeight, 1f, 1f);
			this.rect_y_offset = (1f - this.rect_y) / 2f;
		}
		this.aspect = this.rect_y * 0.8f;
		CameraScript.mode = CameraScript.FollowMode.Smart;
		// Must be read before rt is detached; afterwards t.root would be rt itself.
		CameraScript.player = this.t.root;
		CameraScript.playerObject = CameraScript.player.gameObject;
		CameraScript.cp_pos = CameraScript.player.position;
		this.rt.parent = null;
		base.StartCoroutine(this.Fade_In());
	}

	/// <summary>
	/// Starts with a zero-width viewport at x 0.999. After 0.1 s the viewport slides to x 0 at full
	/// width, with speed growing toward 5 widths per second. It uses unscaled time, so it runs even
	/// during slow motion. MoveTowards lands exactly on 0, which ends the float-equality loop.
	/// </summary>
	private IEnumerator Fade_In()
	{
		this.wait = true;
		float offset = 0.999f;
		float speed = 0.01f;
		this.cam.rect = new Rect(offset, this.rect_y_offset, 0f, this.rect_y);
		this.back_cam.rect = this.cam.rect;
		yield return new WaitForSeconds(0.1f);
		while (offset != 0f)
		{
			speed = Mathf.Lerp(speed, 5f, Time.unscaledDeltaTime * 5f);
			offset = Mathf.MoveTowards(offset, 0f, Time.unscaledDeltaTime * speed);
			this.cam.rect = new Rect(offset, this.rect_y_offset, 1f, this.rect_y);
			this.back_cam.rect = this.cam.rect;
			yield return null;
		}
		CameraScript.shakeMgt = 4f;
		this.wait = false;
	}

	/// <summary>
	/// Slides the viewport toward +0.999 if the player left past limit_a, otherwise toward -0.999.
	/// It then disables both cameras and loads level_index: additively through
	/// LoadingScreenManager, or with LoadScene when the index is 1.
	/// </summary>
	public IEnumerator Fade_Out(int level_index)
	{
		this.wait = true;
		CameraScript.shakeMgt = 4f;
		bool toLeft = CameraScript.player.position.x < this.limit_a.x;
		float offset = this.cam.rect.x;
		float speed = 0.01f;
		float goal = toLeft ? 0.999f : -0.999f;
		while (offset != goal)
		{
			speed = Mathf.Lerp(speed, 5f, Time.unscaledDeltaTime * 5f);
			offset = Mathf.MoveTowards(offset, goal, Time.unscaledDeltaTime * speed);
			this.cam.rect = new Rect(offset, this.rect_y_offset, 1f, this.rect_y);
			this.back_cam.rect = this.cam.rect;
			yield return null;
		}
		this.cam.enabled = false;
		this.back_cam.enabled = false;
		yield return null;
		if (level_index != 1)
		{
			yield return LoadingScreenManager.LoadSceneAdditive(level_index);
		}
		else
		{
			LoadingScreenManager.LoadScene(level_index, false);
		}
	}

	/// <summary>
	/// Slides the viewport 0.2 of its width to the left, with the same easing as the fades.
	/// </summary>
	private IEnumerator Side_Menu()
	{
		float offset = 0f;
		float speed = 0.01f;
		while (offset != -0.2f)
		{
			speed = Mathf.Lerp(speed, 5f, Time.unscaledDeltaTime * 5f);
			offset = Mathf.MoveTowards(offset, -0.2f, Time.unscaledDeltaTime * speed);
			this.cam.rect = new Rect(offset, this.rect_y_offset, 1f, this.rect_y);
			this.back_cam.rect = this.cam.rect;
			yield return null;
		}
	}

	public void Teleport_Mode(Vector3 player_new_pos)
	{
		CameraScript.mode = CameraScript.FollowMode.Teleport;
	}

	/// <summary>
	/// Toggling the player inactive and active after the move re-runs its disable and enable
	/// handling. The camera then switches to Teleport framing.
	/// </summary>
	public void Repeat()
	{
		CameraScript.player.position = CameraScript.cp_pos;
		CameraScript.playerObject.SetActive(false);
		CameraScript.playerObject.SetActive(true);
		this.smooth = 1f;
		CameraScript.mode = CameraScript.FollowMode.Teleport;
	}

	private void LateUpdate()
	{
		if (!UIM.paused && !UIManager.waiting)
		{
			if (!IntroScript.tablet)
			{
				if (this.pauseBlur.enabled)
				{
					this.pauseBlur.enabled = false;
				}
			}
			else if (!this.cam.enabled || !this.back_cam.enabled)
			{
				this.cam.enabled = true;
				this.back_cam.enabled = true;
			}
			// Slow motion uses unscaled time, so the easing continues after timeScale drops.
			if (CameraScript.time_warp > 0f)
			{
				Time.timeScale = Mathf.Lerp(Time.timeScale, 0.1f, Time.unscaledDeltaTime * 7.5f);
				CameraScript.time_warp = CameraScript.time_warp - Time.unscaledDeltaTime * 2f;
			}
			else
			{
				Time.timeScale = Mathf.MoveTowards(Time.timeScale, 1f, Time.unscaledDeltaTime * 5f);
			}
			// Shake decays at 6 per second down to a floor: 0.25 while ps.s is true, otherwise 0.
			if (CameraScript.shakeMgt > (!ps.s ? 0 : 0.25))
			{
				CameraScript.shakeMgt = CameraScript.shakeMgt - Time.deltaTime * 6f;
			}
			else
			{
				CameraScript.shakeMgt = (!ps.s ? 0 : 0.25f);
			}
		}
		else
		{
			if (!IntroScript.tablet)
			{
				if (!this.pauseBlur.enabled)
				{
					this.pauseBlur.enabled = true;
				}
			}
			else if (this.cam.enabled || this.back_cam.enabled)
			{
				this.cam.enabled = false;
				this.back_cam.enabled = false;
			}
			// While paused or waiting, time and shake ease toward zero on unscaled time, so they
			// keep changing after timeScale reaches 0.
			Time.timeScale = Mathf.Lerp(Time.timeScale, 0f, Time.unscaledDeltaTime * 2.5f);
			CameraScript.shakeMgt = Mathf.Lerp(CameraScript.shakeMgt, 0f, Time.unscaledDeltaTime * 2.5f);
		}
		AnalogGlitch.glitchMgt = CameraScript.shakeMgt;
		if (!PlayerScript.dead)
		{
			if (this.ps.s || this.ps.rb.isKinematic)
			{
				CameraScript.cLight = Color.Lerp(CameraScript.cLight, Color.Lerp(CameraScript.sc.light, CameraScript.sc.near, 0.75f), Time.deltaTime * 4f);
			}
			else
			{
				CameraScript.cLight = Color.Lerp(CameraScript.cLight, CameraScript.sc.light, Time.deltaTime * 2f);
			}
		}
		else
		{
			CameraScript.cLight = Color.Lerp(CameraScript.cLight, Color.black, Time.deltaTime * 2f);
		}
		if (!UIM.paused)
		{
			if (!this.ps.rb.isKinematic && !this.ps.s)
			{
				if (Time.timeScale < 1f)
				{
					CameraScript.cFar = Color.Lerp(CameraScript.cFar, Color.Lerp(CameraScript.sc.light, CameraScript.sc.far, 0.75f), Time.unscaledDeltaTime * 4f);
				}
				else
				{
					CameraScript.cFar = Color.Lerp(CameraScript.cFar, CameraScript.sc.far, Time.unscaledDeltaTime * 4f);
				}
				CameraScript.cAir = Color.Lerp(CameraScript.cAir, CameraScript.sc.air, Time.unscaledDeltaTime * 4f);
				CameraScript.cNear = Color.Lerp(CameraScript.cNear, CameraScript.sc.near, Time.unscaledDeltaTime * 4f);
			}
			else
			{
				CameraScript.cFar = Color.Lerp(CameraScript.cFar, CameraScript.sc.light * 0.75f, Time.deltaTime * 4f);
				// In these branches air color is tied to the far color, scaled by 1.5.
				CameraScript.cAir = CameraScript.cFar * 1.5f;
				CameraScript.cNear = Color.Lerp(CameraScript.cNear, Color.magenta * 0.1f, Time.deltaTime * 4f);
			}
		}
		else
		{
			CameraScript.cFar = Color.Lerp(CameraScript.cFar, CameraScript.sc.far * 0.75f, Time.unscaledDeltaTime * 4f);
			CameraScript.cAir = CameraScript.cFar * 1.5f;
			CameraScript.cNear = Color.Lerp(CameraScript.cNear, CameraScript.sc.near, Time.unscaledDeltaTime * 4f);
		}
		this.back_cam.backgroundColor = CameraScript.cFar;
		this.cam.backgroundColor = CameraScript.cFar;
		Shader.SetGlobalColor("_AirColor", CameraScript.cAir);
		Shader.SetGlobalColor("_ColorFar", CameraScript.cFar);
		Shader.SetGlobalColor("_ColorNear", CameraScript.cNear);
		Shader.SetGlobalColor("_LightColor", CameraScript.cLight);
		Shader.SetGlobalVector("_Player", CameraScript.player.position);
		this.smooth = Mathf.MoveTowards(this.smooth, (!this.ps.g ? 14.5f : 15f), Time.deltaTime * 25f);
		if (CameraScript.mode == CameraScript.FollowMode.Smart)
		{
			this.ort_size = 20 + ((!this.ps.s) ? 0 : 0);
			this.lx = ((!this.ps.left) ? CameraScript.ortSize : -CameraScript.ortSize);
			this.ly = ((!this.ps.g) ? 0f : (CameraScript.ortSize * 0.75f));
			this.x = CameraScript.player.position.x;
			this.y = CameraScript.player.position.y;
		}
		else if (CameraScript.mode == CameraScript.FollowMode.NP)
		{
			if (CameraScript.target)
			{
				this.lx = 0f;
				this.ly = 0f;
				this.x = CameraScript.target.position.x;
				this.y = CameraScript.target.position.y;
				this.ort_size = 12f;
			}
		}
		else if (CameraScript.mode == CameraScript.FollowMode.Teleport)
		{
			// Once target is within one unit of t, only shake is set. x and y keep the previous
			// frame's values.
			if (CameraScript.target && Vector2.Distance(CameraScript.target.position, this.t.position) > 1f)
			{
				CameraScript.time_warp = 1f;
				this.lx = 0f;
				this.ly = 0f;
				this.x = CameraScript.target.position.x;
				this.y = CameraScript.target.position.y;
				this.ort_size = 10f;
			}
			else
			{
				CameraScript.shakeMgt = 2f;
			}
		}
		// Keeps the view inside the limits. With limit_a.x 0, limit_b.x 100, ort_size 20 and
		// aspect 0.8, x stays in [25, 75].
		this.x = Mathf.Clamp(this.x, this.limit_a.x + this.ort_size / this.aspect, this.limit_b.x - this.ort_size / this.aspect);
		this.y = Mathf.Clamp(this.y, this.limit_a.y + this.ort_size, this.limit_b.y - this.ort_size);
		// Look-ahead is rb_vel / 7.5, capped at 100 units.
		this.rt_pos = new Vector3(this.x, this.y, 0f) + Vector3.ClampMagnitude(this.ps.rb_vel / 7.5f, 100f);
		this.new_t_pos = new Vector3(UnityEngine.Random.Range(-CameraScript.shakeMgt, CameraScript.shakeMgt) / 16f, UnityEngine.Random.Range(-CameraScript.shakeMgt, CameraScript.shakeMgt) / 16f, -16f);
		// Uses unscaled time, so the rig keeps up during slow motion.
		this.new_rt_pos = Vector3.Lerp(this.rt.position, this.rt_pos, Time.unscaledDeltaTime * 5f);
		if (!PlayerScript.dead && !UIM.paused)
		{
			// Zooms out 4 more and tilts ±5 degrees by ps.left while ps.s is true.
			this.cam.orthographicSize = Mathf.Lerp(this.cam.orthographicSize, this.ort_size + ((!this.ps.s) ? 0 : 4), Time.deltaTime * 5f);
			this.new_rt_angles = new Vector3(0f, 0f, Mathf.LerpAngle(this.rt.eulerAngles.z, (!this.ps.s) ? 0 : ((!this.ps.left) ? 5 : -5), Time.deltaTime * 5f));
		}
		else
		{
			this.cam.orthographicSize = Mathf.Lerp(this.cam.orthographicSize, 14f, Time.deltaTime * 5f);
			this.new_rt_angles = new Vector3(0f, 0f, Mathf.LerpAngle(this.rt.eulerAngles.z, this.death_angle, Time.deltaTime));
		}
		// Pulls the back camera back in step with zoom: size 20 gives z ≈ -9.09.
		this.new_bc_pos = new Vector3(0f, 0f, -this.cam.orthographicSize / 2.2f);
		this.new_bc_angles = new Vector3(UnityEngine.Random.Range(-CameraScript.shakeMgt, CameraScript.shakeMgt), UnityEngine.Random.Range(-CameraScript.shakeMgt, CameraScript.shakeMgt), UnityEngine.Random.Range(-CameraScript.shakeMgt, CameraScript.shakeMgt)) / 8f;
		this.t.localPosition = this.new_t_pos;
		this.t.localEulerAngles = new Vector3(0f, 0f, Mathf.LerpAngle(this.t.localEulerAngles.z, this.t_angle_z, Time.deltaTime));
		this.rt.position = this.new_rt_pos;
		this.rt.position = this.new_rt_pos;
		this.rt.eulerAngles = this.new_rt_angles;
		this.back_cam_t.localPosition = this.new_bc_pos;
		this.back_cam_t.localEulerAngles = this.new_bc_angles;
		// Field of view is size × 3, clamped to 30–90: size 20 gives 60.
		this.back_cam.fieldOfView = Mathf.Clamp(this.cam.orthographicSize * 3f, 30f, 90f);
		// Only the right exit is blocked by pause. The left exit reloads levelIndex, and the right
		// exit loads the next build index, capped at 11 in demo once past 10.
		if (!this.wait && (CameraScript.player.position.x < this.limit_a.x || (CameraScript.player.position.x > this.limit_b.x && !UIM.paused)))
		{
			this.wait = true;
			int i;
			if (CameraScript.player.position.x < this.limit_a.x)
			{
				i = this.levelIndex;
				if (CameraScript.left != null)
				{
					CameraScript.left();
				}
			}
			else
			{
				i = SceneManager.GetActiveScene().buildIndex + 1;
				if (SectionScript.demo && i > 10)
				{
					i = 11;
				}
				if (CameraScript.right != null)
				{
					CameraScript.right();
				}
			}
			base.StartCoroutine(Reset_GameManager.instance.CoLoadLevel(i));
		}
		if (CameraScript.player.position.y < this.limit_a.y || CameraScript.player.position.y > this.limit_b.y)
		{
			// In level 56 only falling below the bottom kills; elsewhere any vertical exit kills a
			// living player.
			if (this.levelIndex != 56)
			{
				if (!PlayerScript.dead)
				{
					PlayerScript.instance.Die();
				}
			}
			else if (CameraScript.player.position.y < this.limit_a.y)
			{
				PlayerScript.instance.Die();
			}
		}
	}
}
