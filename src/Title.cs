/*
 * Title-screen camera. Start spawns the music once and caches the seven letter objects. Fade_In
 * and Fade_Out widen or narrow the viewport as a centered horizontal band, and Update drives
 * shake, glitch and colour effects from shake_mgt. The wait flag blocks Header_Glitch while any
 * letter animation runs, and off raises scan-line jitter while the title is hidden. Fade_In ends
 * by unpausing the menu and starting Intro; Fade_Out ends by loading the given level.
 */
using UnityEngine;
using System.Collections;

public class Title : MonoBehaviour
{
	public Transform t;
	public Transform box;
	public Transform target;
	public Transform header;
	public GlitchEffect glitch;
	public ParticleSystem ps;
	public AnalogGlitch new_glitch;
	private float h;
	private float h_timer;
	private float shake_mgt;
	private float shake_timer;
	private Camera cam;
	public static bool once;
	public GameObject music_obj;
	public MainMenu menu;
	public Material title_mat;
	public Color far_color;
	public Color near_color;
	public Color light_color;
	private float c_timer;
	public GameObject[] l_obj = new GameObject[7];
	private bool wait = true;
	private bool off = true;
	private Transform[] l_t = new Transform[7];
	private MeshFilter[] l_mf = new MeshFilter[7];
	public Mesh[] standby = new Mesh[7];
	public static int level_index = 0;

	private void Start()
	{
		PlayerPrefs.SetFloat("Audio_Volume", 1f);
		AudioListener.volume = 1f;
		t = transform;
		box = t.parent;
		cam = GetComponent<Camera>();
		// once is static, so the music object is spawned on the first title load only, not on
		// later reloads; it is kept across loads.
		if (!once)
		{
			once = true;
			DontDestroyOnLoad(Instantiate(music_obj, transform.position, Quaternion.identity));
		}
		// Expects l_obj to hold seven objects, each with a MeshFilter.
		for (int i = 0; i < 7; i++)
		{
			l_t[i] = l_obj[i].transform;
			l_mf[i] = l_obj[i].GetComponent<MeshFilter>();
		}
	}

	private IEnumerator Fade_In()
	{
		wait = true;
		float x = 0.5f;
		float speed = 0.01f;
		// The band starts with zero width at x 0.5. A width of (0.5 - x) * 2 keeps it centered as
		// x moves to 0; for example, x 0.25 gives width 0.5.
		cam.rect = new Rect(x, 0.25f, 0f, 0.5f);
		yield return new WaitForSeconds(0.01f);
		shake_mgt = 1f;
		// MoveTowards lands exactly on 0, so this equality test does end the loop.
		while (x != 0f)
		{
			// speed eases toward 5, so the band opens slowly, then faster. Unscaled time keeps it
			// moving even when timeScale is low.
			speed = Mathf.Lerp(speed, 5f, Time.unscaledDeltaTime * 5f);
			x = Mathf.MoveTowards(x, 0f, Time.unscaledDeltaTime * speed);
			cam.rect = new Rect(x, 0.25f, (0.5f - x) * 2f, 0.5f);
			yield return null;
		}
		off = false;
		menu.StopAllCoroutines();
		menu.StartCoroutine("Pause", false);
		StartCoroutine(Intro());
	}

	public IEnumerator Fade_Out(int index)
	{
		wait = true;
		off = true;
		shake_mgt = 2f;
		float x = 0f;
		float speed = 0.01f;
		cam.rect = new Rect(x, 0.25f, 1f, 0.5f);
		yield return new WaitForSeconds(0.25f);
		while (x != 0.5f)
		{
			speed = Mathf.Lerp(speed, 5f, Time.unscaledDeltaTime * 5f);
			x = Mathf.MoveTowards(x, 0.5f, Time.unscaledDeltaTime * speed);
			cam.rect = new Rect(x, 0.25f, (0.5f - x) * 2f, 0.5f);
			yield return null;
		}
		Application.LoadLevel(index);
	}

	private IEnumerator Intro()
	{
		wait = true;
		int i = 0;
		while (i < 7)
		{
			int flicker = 0;
			while (flicker < 3)
			{
				l_mf[i].mesh = standby[Random.Range(0, 7)];
				l_t[i].localEulerAngles = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * 30f;
				flicker++;
				yield return new WaitForSeconds(Random.Range(0.06f, 0.01f));
			}
			l_t[i].localEulerAngles = Vector3.zero;
			l_mf[i].mesh = standby[i];
			yield return new WaitForSeconds(0.01f);
			i++;
		}
		wait = false;
		shake_mgt = 2f;
	}

	private IEnumerator Header_Glitch()
	{
		wait = true;
		// entry is drawn over standby's length, which has to stay within the seven letter slots.
		int entry = Random.Range(0, standby.Length);
		// The current sharedMesh is kept so the letter's own mesh can be put back after the
		// flicker.
		Mesh old_mesh = l_mf[entry].sharedMesh;
		int i = 0;
		while (i < 7)
		{
			l_mf[entry].mesh = standby[Random.Range(0, standby.Length)];
			l_t[entry].localEulerAngles = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * 15f;
			l_t[entry].localPosition += new Vector3(0f, Random.Range(-1f, 1f) / 10f, 0f);
			yield return new WaitForSeconds(0.01f);
			i++;
		}
		// Only y is reset, undoing the random vertical nudges.
		l_t[entry].localPosition = new Vector3(l_t[entry].localPosition.x, 0f, l_t[entry].localPosition.z);
		l_t[entry].localEulerAngles = Vector3.zero;
		l_mf[entry].mesh = old_mesh;
		wait = false;
	}

	private void Update()
	{
		if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.R))
		{
			PlayerPrefs.DeleteAll();
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
		cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, 60f, Time.deltaTime);
		new_glitch.scanLineJitter = Mathf.Lerp(new_glitch.scanLineJitter, off ? 4f : 0f, Time.deltaTime * 2f);
		// This value is overwritten further down while shaking, so the later value wins in that
		// case.
		title_mat.SetFloat("_Intensity", Random.Range(0f, shake_mgt / 4f));
		cam.backgroundColor = Color.Lerp(cam.backgroundColor, new Color(0f, 0f, 0f, 0f), Time.deltaTime);
		// Above the 0.025 floor, shake decays at 5 per second while the audio cutoff, glitch and
		// material colour are randomized. At the floor, a 1 to 5 second timer counts down and then
		// starts a new burst of 0.25 to 1.
		if (shake_mgt > 0.025f)
		{
			// Each letter animation sets wait, so a header glitch starts only when none is
			// running.
			if (!wait)
			{
				StartCoroutine(Header_Glitch());
			}
			shake_mgt -= Time.deltaTime * 5f;
			MusicBox.lowpass.cutoffFrequency = Random.Range(50, 5000);
			glitch.intensity = Random.Range(0f, shake_mgt);
			title_mat.SetFloat("_Intensity", Random.Range(0f, shake_mgt));
			title_mat.SetColor("_Color", new Color(Random.Range(0f, 1f), Random.Range(0f, shake_mgt), Random.Range(0.5f, 1f)));
			ps.Play();
		}
		else
		{
			title_mat.SetColor("_Color", new Color(0f, 0f, 1f, 1f));
			shake_mgt = 0.025f;
			glitch.intensity = 0f;
			if (shake_timer > 0f)
			{
				shake_timer -= Time.deltaTime;
			}
			else
			{
				shake_timer = Random.Range(1f, 5f);
				new_glitch.scanLineJitter += Random.Range(0.5f, 1.5f);
				cam.backgroundColor = Color.grey;
				shake_mgt = Random.Range(0.25f, 1f);
			}
		}
		// Jitter range scales with shake_mgt: at 1 it reaches 0.1 sideways and 0.0625 vertically.
		t.localPosition = new Vector3(Random.Range(-shake_mgt, shake_mgt) / 10f, Random.Range(-shake_mgt, shake_mgt) / 16f, -1.3f);
		if (target)
		{
			box.position = Vector3.Lerp(box.position, target.position, Time.deltaTime * 5f);
			target.Rotate(Vector3.up * 360f * Time.deltaTime);
		}
	}
}
