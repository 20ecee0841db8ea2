using UnityEngine;

/// <summary>
/// The title camera: NextTarget turns it toward one of the level objects, or back to the title
/// view.
/// </summary>
public class SectionScript : MonoBehaviour
{
	/// <summary>
	/// Nothing in the project sets it, so the full game's limits apply.
	/// </summary>
	public static bool demo;
	public Transform[] levels;
	Quaternion titleRotation;
	Quaternion targetRotation;
	float speed;

	void Awake()
	{
		titleRotation = transform.rotation;
		targetRotation = titleRotation;
	}

	void Update()
	{
		transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * speed);
	}

	/// <summary>
	/// levelIndex -1 turns back to the title view. open is true when the level list opens or
	/// closes, which turns slower than a step within the list.
	/// </summary>
	public void NextTarget(int levelIndex, bool open)
	{
		speed = open ? 2f : 8f;

		if(levelIndex < 0)
			targetRotation = titleRotation;
		else
			targetRotation = Quaternion.LookRotation(levels[levelIndex].position - transform.position);
	}
}
