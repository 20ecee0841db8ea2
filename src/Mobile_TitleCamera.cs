/*
 * Runs the title-screen camera as a singleton whose Update eases tBox toward targetPos and fades
 * the background from black back to its starting color. Start runs ShowMainMenu, which shows the
 * warning splash once per run through a static flag, then starts the glitch, opens the menu and
 * shows the controls splash.
 */
using System.Collections;
using UnityEngine;

public class Mobile_TitleCamera : MonoBehaviour
{
	public static Mobile_TitleCamera instance = null;

	public Color bgColor;

	public Camera cam;

	public Transform tBox;

	public Vector3 targetPos;

	public GameObject mainMenu;

	public ParticleSystem ps;

	public SimpleSplashScreen warning;

	public SimpleSplashScreen controls;

	public static bool warningShowed;

	private void Awake()
	{
		Mobile_TitleCamera.instance = this;
		// Resetting the time scale keeps the deltaTime-based easing in Update from freezing after
		// a pause.
		Time.timeScale = 1f;
		UIM.paused = false;
		bgColor = cam.backgroundColor;
		cam.backgroundColor = Color.black;
	}

	private void Start()
	{
		targetPos = Vector3.zero;
		StartCoroutine(ShowMainMenu());
	}

	private IEnumerator ShowMainMenu()
	{
		if (!Mobile_TitleCamera.warningShowed)
		{
			yield return new WaitForSeconds(0.2f);
			yield return StartCoroutine(warning.Show());
			Mobile_TitleCamera.warningShowed = true;
		}
		yield return new WaitForSeconds(0.2f);
		TitleCameraBG.instance.StartGlitch(false, 0);
		mainMenu.SetActive(true);
		yield return new WaitForSeconds(0.2f);
		yield return StartCoroutine(controls.ShowAndStay());
		yield break;
	}

	private void Update()
	{
		tBox.position = Vector3.Lerp(tBox.position, targetPos, Time.deltaTime * 4f);
		// The fade uses unscaled time, so it continues even at a time scale of 0.
		cam.backgroundColor = Color.Lerp(cam.backgroundColor, bgColor, Time.unscaledDeltaTime * 0.5f);
	}

	private void OnDisable()
	{
	}

	/// <summary>
	/// Snaps the box and restarts the particles; NewTargetPos instead lets Update ease the box,
	/// except that a zero target snaps it too.
	/// </summary>
	public void Reset(Vector3 pos)
	{
		if (ps.isPlaying)
		{
			ps.Stop();
		}
		tBox.position = pos;
		ps.Play();
	}

	public void NewTargetPos(Vector3 pos, Vector3 startPos = default(Vector3))
	{
		if (ps.isPlaying)
		{
			ps.Stop();
		}
		if (startPos != default(Vector3))
		{
			tBox.position = startPos;
		}
		targetPos = pos;
		if (pos == Vector3.zero)
		{
			tBox.position = pos;
		}
		ps.Play();
	}
}
