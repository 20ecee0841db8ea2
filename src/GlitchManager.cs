/*
 * Component whose Start and Update callbacks are empty, so it performs no work.
 */
using UnityEngine;

public class GlitchManager : MonoBehaviour
{
	void Start ()
	{
		
	}

	void Update ()
	{
		
	}
}
