/*
 * Trigger that fires once. With cr set it plays the credits; otherwise it broadcasts Activate down
 * each listed transform. Gizmos show a 5 by 5 box, the dash direction and a line to target.
 */
using UnityEngine;

public class TriggerScript : MonoBehaviour
{
	public Transform[] activating_list;
	public Transform target;
	[Header("Player Dash")]
	public Transform player;
	public Vector3 dir;
	private bool on;
	public Credits cr;

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube(transform.position, new Vector3(5f, 5f, 0f));
		Gizmos.DrawLine(transform.position, transform.position + dir);
		Gizmos.color = Color.white;
		if (target)
		{
			Gizmos.DrawLine(transform.position, target.position);
		}
	}

	private void OnTriggerEnter2D()
	{
		// on stays set, so any later entry is ignored.
		if (!on)
		{
			on = true;
			if (cr)
			{
				cr.Play();
				CameraScript.time_warp = 1f;
			}
			else
			{
				CameraScript.time_warp = 1f;
				if (activating_list.Length > 0)
				{
					for (int i = 0; i < activating_list.Length; i++)
					{
						// BroadcastMessage reaches every component on that object and its
						// children, so a listed TriggerScript's Activate can start a further
						// chain.
						activating_list[i].BroadcastMessage("Activate");
					}
				}
			}
		}
	}

	/// <summary>
	/// Activate chains on: target receives its own Activate, and player dashes along dir through
	/// DashFromDash.
	/// </summary>
	public void Activate()
	{
		// Shake and particles come first, then the chain passes on.
		CameraScript.shakeMgt = 1f;
		GetComponent<ParticleSystem>().Play();
		if (target)
		{
			target.SendMessage("Activate");
		}
		if (player)
		{
			player.GetComponent<PlayerScript>().DashFromDash(dir);
		}
	}
}
