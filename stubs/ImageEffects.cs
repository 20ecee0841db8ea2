// Stand-in of outside pieces (see README.md): the camera image effects the game sets up (an analog
// glitch, a glitch effect, blur and screen overlay). They only hold their settings; nothing is drawn.
using UnityEngine;

/// <summary>Analog TV glitch: scan-line jitter, horizontal shake and colour drift.</summary>
public class AnalogGlitch : MonoBehaviour
{
	/// <summary>The last one to wake.</summary>
	public static AnalogGlitch instance;
	/// <summary>Glitch amount the game feeds in each frame.</summary>
	public static float glitchMgt;

	public float scanLineJitter;
	public float horizontalShake;
	public float _colorDrift;
	public bool glitchOn = true;

	void Awake()
	{
		instance = this;
	}

	/// <summary>Host: forgets the instance and the glitch amount.</summary>
	internal static void ResetState()
	{
		instance = null;
		glitchMgt = 0f;
	}
}

/// <summary>Digital glitch strength.</summary>
public class GlitchEffect : MonoBehaviour
{
	public float intensity;
}

namespace UnityStandardAssets.ImageEffects
{
	/// <summary>Blurs the camera image while enabled.</summary>
	public class Blur : MonoBehaviour
	{
	}

	/// <summary>Overlays a texture on the camera image.</summary>
	public class ScreenOverlay : MonoBehaviour
	{
		public float intensity = 1f;
	}
}

namespace UnityStandardAssets.Effects
{
	// The game imports this namespace without using anything from it.
	internal static class EffectsNamespace
	{
	}
}
