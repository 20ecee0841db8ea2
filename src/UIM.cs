/*
 * Pause overlay controller. Start resets the shared statics. Escape or N request menu 0 or 1
 * through index, and Update opens that menu, slows time to 0.1 and starts its Pause coroutine. A
 * run timer counts while started is set.
 */
using UnityEngine;

public class UIM : MonoBehaviour
{
	public GameObject c_obj;
	public Canvas c;
	public static bool paused;
	public static bool started;
	public static int index;
	public static float player_timer;
	private int old_index;
	public AudioSource a;
	public MonoBehaviour[] menus;
	public AudioClip[] sounds;

	private void Start()
	{
		c.worldCamera = Camera.main;
		paused = false;
		started = false;
		player_timer = 0f;
		index = -1;
		// GC allocates 1024 blocks of 1024 bytes and then drops them all.
		GC();
		c_obj.SetActive(false);
	}

	private void GC()
	{
		object[] blocks = new object[1024];
		for (int i = 0; i < 1024; i++)
		{
			blocks[i] = new byte[1024];
		}
		blocks = null;
	}

	public void PlaySound(int index)
	{
		a.clip = sounds[index];
		a.pitch = Random.Range(0.75f, 1f);
		a.Play();
	}

	private void Update()
	{
		if (started)
		{
			player_timer += Time.deltaTime;
		}
		if (Input.GetButtonDown("Escape"))
		{
			index = 0;
		}
		if (Input.GetKeyDown(KeyCode.N))
		{
			index = 1;
		}
		// index is cleared every frame, so a request made while paused or past the menus array is
		// dropped.
		if (index >= 0)
		{
			if (!paused && index < menus.Length)
			{
				c_obj.SetActive(true);
				paused = true;
				Time.timeScale = 0.1f;
				menus[index].StartCoroutine("Pause", false);
				old_index = index;
			}
			index = -1;
		}
		else if (!paused && c_obj.activeInHierarchy)
		{
			c_obj.SetActive(false);
		}
	}
}
