/*
 * Test character controller that supplies its own gravity and has a trailing camera. Update reads
 * input and jumps along the latest stored contact normal. FixedUpdate adds gravity and clears that
 * contact. OnCollisionStay2D stores the first contact and, on flat ground, steers velocity along
 * the surface from the horizontal input.
 */
using UnityEngine;

public class TestController_01 : MonoBehaviour
{
	private Transform selfTransform;
	private Transform camTransform;
	private Vector3 c_pos;
	private Vector2 dir;
	private Rigidbody2D rb;
	private int horizontal;
	private float j_timer;
	private bool left;
	private bool wait;
	private ContactPoint2D cp;

	private void Start()
	{
		selfTransform = transform;
		camTransform = selfTransform.Find("Camera");
		// Unparenting the camera lets it lag behind the body through the Lerp in Update instead of
		// moving rigidly with it.
		camTransform.parent = null;
		rb = GetComponent<Rigidbody2D>();
	}

	private void Flip()
	{
		left = !left;
	}

	private void Update()
	{
		horizontal = Mathf.RoundToInt(Input.GetAxis("H"));
		c_pos = new Vector3(selfTransform.position.x, selfTransform.position.y, -10f);
		camTransform.position = Vector3.Lerp(camTransform.position, c_pos, Time.deltaTime * 5f);
		if (Input.GetButtonDown("Jump"))
		{
			wait = true;
			// With no contact this physics step, cp is a default struct whose normal is zero, so
			// the jump adds no force.
			rb.AddForce(cp.normal * 250f);
		}
	}

	private void FixedUpdate()
	{
		// Gravity is applied by hand on each physics step, 10 units downward. The contact is
		// forgotten here, so only a contact of the latest step can drive a jump.
		rb.AddForce(Vector2.up * -10f);
		cp = new ContactPoint2D();
	}

	private void OnCollisionStay2D(Collision2D collision)
	{
		foreach (ContactPoint2D contact in collision.contacts)
		{
			Debug.DrawRay(contact.point, contact.normal * 0.5f, Color.blue);
		}
		cp = collision.contacts[0];
		// dir is the normal turned a quarter turn clockwise, which is the surface tangent: normal
		// (0,1) gives dir (1,0).
		dir = new Vector2(cp.normal.y, -cp.normal.x);
		if (cp.normal == Vector2.up)
		{
			// The first flat contact after a jump press leaves velocity alone, so the steering
			// Lerp skips that one step.
			if (wait)
			{
				wait = false;
			}
			else
			{
				rb.velocity = Vector2.Lerp(rb.velocity, dir * 10f * horizontal, Time.deltaTime * 5f);
			}
		}
		Debug.DrawRay(selfTransform.position, dir, Color.green);
	}
}
