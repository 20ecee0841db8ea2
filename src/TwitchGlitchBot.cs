/*
 * Persists across scene loads and steers toward the player at a random turn rate. Its forward
 * speed is rSpeed plus the player's absolute x velocity.
 */
using UnityEngine;

public class TwitchGlitchBot : MonoBehaviour
{
	public Transform t;
	public Transform tMesh;
	public Transform tTarget;

	public float rRot, rSpeed;

	void Start()
	{
		DontDestroyOnLoad(gameObject);
		tTarget = PlayerScript.instance.t;

		rRot = UnityEngine.Random.Range(1f, 3f);
		rSpeed = UnityEngine.Random.Range(10f, 20f);
	}

	void Update()
	{
		// The two 8-unit forward offsets cancel, so dir is simply the normalized vector from t to
		// the target.
		Vector3 dir = (tTarget.position - 8f * Vector3.forward - (t.position - 8f * Vector3.forward)).normalized;
		t.rotation = Quaternion.Slerp(t.rotation, Quaternion.LookRotation(dir), Time.deltaTime * rRot);

		t.Translate(Vector3.forward * Time.deltaTime * (rSpeed + Mathf.Abs(PlayerScript.instance.rb_vel.x)));
	}
}
