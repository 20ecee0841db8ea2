/*
 * Component whose Start and Update are both empty.
 */
using UnityEngine;

public class LScript : MonoBehaviour
{
	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}
}
