// Part of the stand-in of the Unity engine (see README.md): audio clips, sources, the listener and
// the low-pass filter. Nothing is heard; a playing source only advances its time.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Sound data: only its length is known.</summary>
	public sealed class AudioClip : Object
	{
		int samplesField;
		int frequencyField = 44100;

		AudioClip() { }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.samplesField = lengthSamples;
			clip.frequencyField = frequency;
			return clip;
		}

		/// <summary>Seconds: samples / frequency.</summary>
		public float length { get { return frequencyField <= 0 ? 0f : (float)samplesField / frequencyField; } }
	}

	/// <summary>
	/// Plays a clip: while playing, time runs on by unscaled time × pitch; at the clip's end the
	/// source stops (time back to 0).
	/// </summary>
	public class AudioSource : Behaviour
	{
		static readonly List<AudioSource> sources = new List<AudioSource>();

		AudioClip clipField;
		float timeField;
		bool playing, seeked;

		public float volume = 1f;
		public float pitch = 1f;

		public AudioSource() { sources.Add(this); }

		/// <summary>A different clip stops the source and rewinds it.</summary>
		public AudioClip clip
		{
			get { return clipField; }
			set
			{
				if ((object)value == clipField) return;
				clipField = value;
				playing = false;
				timeField = 0f;
			}
		}

		/// <summary>Seconds into the clip, kept between 0 and its length.</summary>
		public float time
		{
			get { return timeField; }
			set
			{
				float length = clipField == null ? 0f : clipField.length;
				timeField = Mathf.Clamp(value, 0f, length);
				seeked = true;
			}
		}

		public bool isPlaying { get { return playing; } }

		/// <summary>
		/// Starts from the current time, so a time set before Play is kept and Play after Pause
		/// resumes; Play on a playing source restarts it from 0 unless time was set since.
		/// </summary>
		public void Play()
		{
			if (clipField == null) return;
			if (playing && !seeked) timeField = 0f;
			if (clipField.length > 0f && timeField >= clipField.length) timeField = 0f;
			playing = true;
			seeked = false;
			if (!sources.Contains(this)) sources.Add(this);
		}

		public void Pause()
		{
			if (!playing) return;
			playing = false;
		}

		public void Stop()
		{
			playing = false;
			timeField = 0f;
		}

		void Advance(float dt)
		{
			if (!playing || clipField == null) return;
			seeked = false;
			float length = clipField.length;
			timeField += dt * pitch;
			if (length <= 0f)
			{
				Stop();
				return;
			}
			if (timeField >= length || timeField < 0f)
			{
				Stop();
			}
		}

		/// <summary>Host: advances every playing source that still exists on an active object.</summary>
		internal static void Tick(float unscaledDeltaTime)
		{
			sources.RemoveAll(s => s == null);
			foreach (AudioSource s in sources.ToArray())
			{
				if (s == null || s.gameObject == null || !s.gameObject.activeInHierarchy) continue;
				s.Advance(unscaledDeltaTime);
			}
		}

		/// <summary>Host: forgets all sources and restores the listener's defaults.</summary>
		internal static void ResetState()
		{
			sources.Clear();
			AudioListener.volume = 1f;
		}
	}

	public class AudioListener : Behaviour
	{
		/// <summary>Master volume, 0 to 1.</summary>
		public static float volume = 1f;
	}

	/// <summary>Holds its cutoff (Hz); filters nothing.</summary>
	public class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency = 5000f;
	}
}
