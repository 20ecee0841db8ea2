/*
 * Trigger that sends a live player to a child point. It stops the player's dash, shakes the
 * camera, and plays the point's particles aimed along the player's velocity. With cr set, it also
 * hides the player, shakes the camera harder, plays a sound and flags the credits music.
 */
using UnityEngine;

public class Teleport_Script : MonoBehaviour
{
	public Transform t;
	public Transform point;
	public bool cr;

	private void Start()
	{
		// If either reference is unset, both fall back to this object and its child named Point.
		if (!t || !point)
		{
			t = transform;
			point = t.Find("Point");
		}
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (other.CompareTag("Player") && !PlayerScript.dead)
		{
			other.GetComponent<PlayerScript>().StopDash();
			other.transform.position = point.position;
			if (cr)
			{
				other.gameObject.SetActive(false);
				CameraScript.shakeMgt = 8f;
				SoundManager.PlaySound(4);
				MusicBox.playCredits = true;
			}
			else
			{
				CameraScript.shakeMgt = 4f;
			}
			CameraScript.time_warp = 1f;
			CameraScript.cFar = CameraScript.cLight;
			// The velocity is read after the move, so the particles face the player's direction of
			// travel.
			point.rotation = Quaternion.LookRotation(other.GetComponent<Rigidbody2D>().velocity);
			point.GetComponent<ParticleSystem>().Play();
		}
	}

	private void OnDrawGizmos()
	{
		if (t && point)
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawWireCube(t.position, Vector3.one);
			Gizmos.DrawWireCube(point.position, Vector3.one);
			Gizmos.DrawLine(t.position, new Vector2(t.position.x, point.position.y));
			Gizmos.DrawLine(new Vector2(t.position.x, point.position.y), point.position);
		}
	}
}
