/*
 * Component whose Start and Update callbacks are empty, so it performs no work.
 */
using UnityEngine;

public class GGM : MonoBehaviour
{
	void Start ()
	{
		
	}

	void Update ()
	{
		
	}
}
