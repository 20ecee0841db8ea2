using UnityEngine;

/// <summary>
/// Plays the shared sounds of a scene; PlaySound does nothing when the scene has no SoundManager.
/// </summary>
public class SoundManager : MonoBehaviour
{
	static SoundManager instance;
	public AudioSource a;
	public AudioClip[] sounds;

	void Awake()
	{
		instance = this;
	}

	public static void PlaySound(int index)
	{
		// A SoundManager of an earlier scene is destroyed by now and reads as false.
		if(!instance)
			return;

		instance.a.clip = instance.sounds[index];
		instance.a.pitch = Random.Range(0.75f, 1f);
		instance.a.Play();
	}
}
