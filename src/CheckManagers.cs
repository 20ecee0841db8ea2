/*
 * At Start, spawns the GlobalGameManager resource when no instance exists.
 */
using System;
using UnityEngine;

public class CheckManagers : MonoBehaviour
{
	private void Start()
	{
		if (!GlobalGameManager.instance)
		{
			UnityEngine.Object.Instantiate(Resources.Load("GlobalGameManager"));
		}
	}
}
