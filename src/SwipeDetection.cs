using UnityEngine;

/// <summary>
/// Turns a single pointer into hold and four-way swipe events. It needs an Input Manager button
/// named Mouse0.
/// </summary>
public class SwipeDetection : MonoBehaviour
{
	public delegate void SwipeAction(Vector2 dir);

	// An event called by the swipe.
	public static event SwipeAction OnSwipe;

	public static SwipeDetection instance;

	// Options for the amount of time (in seconds) a swipe will run:
	float minSwipeDelay = 0.15f;
	float maxSwipeDelay = 0.25f;

	bool swiping = false;
	Vector2 lastPosition;
	Vector2 swipeDir;

	float swipeTime = 0f,
	swipeDelay = 0f,
	maxSwipeDist;

	public delegate void SwipeEvent(int sign);
	public static event SwipeEvent hSwipe;
	public static event SwipeEvent vSwipe;

	public delegate void HoldEvent();
	public static event HoldEvent onHold;

	void Awake()
	{
		instance = this;
		// The threshold is 5% of screen width when the component wakes, e.g. 54 px on a 1080-wide
		// screen.
		maxSwipeDist = Screen.width * 0.05f;
	}

	public void BreakSwipe()
	{
		if(swiping)
		{
			swiping = false;
		}
	}

	void Update()
	{
		// If there are fewer than two touches on the device...
		if (Input.touchCount < 2)
		{
			// Listen for a new swipe
			if (Input.GetButtonDown("Mouse0") && !swiping)
			{
				// Turn the swipe on
				swiping = true;

				//save the time that the swipe started.
				swipeTime = 0f;
				swipeDelay = maxSwipeDelay;
				// Save the current mouse coordinate
				lastPosition = Input.mousePosition;
			}

			if (Input.GetButtonUp("Mouse0") && swiping )
			{
				// A release below the threshold counts as a hold. swipeDir still holds the
				// previous frame's delta, because it is updated further down.
				if(swipeDir.magnitude < maxSwipeDist)
				{
			       	if(onHold != null)
					{
						onHold();
					}
				}

				swiping = false;
			}

			// If a swipe was started, then: 
			if (swiping == true)
			{
				swipeDir = (Vector2)Input.mousePosition - lastPosition;

				// Scan the mouse delta for the swipe direction, then call the swipe function.
				if (Input.GetButton("Mouse0"))
				{
					// Fires once per press. The larger axis wins and ties go vertical. Clearing
					// swiping means a longer drag sends nothing more until the next press.
					if( swipeDir.magnitude >= maxSwipeDist )
					{
						if(Mathf.Abs(swipeDir.x) > Mathf.Abs(swipeDir.y))
						{
							if(hSwipe != null)
							{
								hSwipe((int)Mathf.Sign(swipeDir.x));
							}

							if (swipeDir.x > 0)
							{
								if(OnSwipe != null)
								{
									OnSwipe(Vector2.right);
								}
							}
							else
							{
								if(OnSwipe != null)
								{
									OnSwipe(Vector2.left);
								}
							}
						}
						else
						{
							if(vSwipe != null)
							{
								vSwipe((int)Mathf.Sign(swipeDir.y));
							}
							if (swipeDir.y > 0)
							{
								if(OnSwipe != null)
								{
									OnSwipe(Vector2.up);
								}
							}
							else
							{
								if(OnSwipe != null)
								{
									OnSwipe(Vector2.down);
								}
							}
						}	
						swiping = false;
					}
				}
			}
		}
		else
		{
			// Two or more touches cancel the gesture without sending any event.
			if(swiping)
			{
				swiping = false;
			}
		}
	}
}
