/*
 * Component whose Start method is empty, so it does no work.
 */
using UnityEngine;

public class StaticsControl : MonoBehaviour
{
	void Start()
	{
		
	}
}
