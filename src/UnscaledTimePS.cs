/*
 * GetAtScreenPoint detaches the particle transform from its parent, places it at a point derived
 * from the screen position and emits six particles. From then on, while UIM.paused is set, Update
 * advances the system by unscaled time so it keeps animating.
 */
using UnityEngine;

public class UnscaledTimePS : MonoBehaviour 
{
	public static UnscaledTimePS instance;

	public Camera cam;
	public Canvas canvas;
	public Transform t;
	public ParticleSystem ps;

	private bool play;

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		if(UIM.paused && play)
		{
			ps.Simulate(Time.unscaledDeltaTime, false, false);
		}
	}

	public void GetAtScreenPoint(Vector3 screenPoint)
	{
		play = true;
		t.parent = null;
		Vector3 pos = cam.ScreenToWorldPoint(screenPoint);
		pos = cam.transform.InverseTransformPoint(pos);
		t.position = new Vector3(pos.x, pos.y, 5f);
		ps.Emit(6);
	}
}
