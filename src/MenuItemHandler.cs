/*
 * Serializable pairing of a menu GameObject with an active flag, defaulting true.
 */
using UnityEngine;

[System.Serializable]

public class MenuItemHandler
{
	
	public GameObject		 menuItem;
	public bool				 active = true;
}
