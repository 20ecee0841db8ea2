/*
 * Keeps one shared flare emitter. RunFlareAt moves it to a point, pushed along z by offset, and
 * emits one particle.
 */
using UnityEngine;

public class SimpleFlare : MonoBehaviour
{
	public static SimpleFlare instance;
	public Transform t;
	public ParticleSystem ps;

	private void Awake()
	{
		instance = this;
	}

	public void RunFlareAt(Vector3 pos, float lifetime = 0.25f, float size = 6f, float offset = 0.1f)
	{
		t.position = pos + Vector3.forward * offset;
		// A zero lifetime or size leaves the emitter's current setting in place.
		if (lifetime != 0f)
		{
			ps.startLifetime = lifetime;
		}
		if (size != 0f)
		{
			ps.startSize = size;
		}
		ps.Emit(1);
	}
}
