/*
 * Forwards on-screen button presses to the PlayerScript cached in Start: moves set both h and rh
 * to -1, 0 or 1, and Action and Jump pass straight through.
 */
using System;
using UnityEngine;

public class Mobile_PlayerControl : MonoBehaviour
{
	private PlayerScript player;

	private void Start() 
	{
		this.player = PlayerScript.instance;
	}

	public void StopMovement()
	{
		this.player.h = 0f;
		this.player.rh = 0f;
	}

	public void MoveLeft()
	{
		this.player.h = -1f;
		this.player.rh = -1f;
	}

	public void MoveRight()
	{
		this.player.h = 1f;
		this.player.rh = 1f;
	}

	public void Action()
	{
		this.player.Action();
	}

	public void Jump()
	{
		this.player.Jump();
	}
}
