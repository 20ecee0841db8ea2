/*
 * Serializable per-level progress flags; each level starts locked with no goals met.
 */
using UnityEngine;

[System.Serializable]
public class LevelInfo
{
	public bool targetTimeReached = false;
	public bool allKeysCollected = false;
	public bool locked = true;
}
