/*
 * Execute changes the game state, going through ChangeMainGameState instead when ForceMainState is
 * set.
 */
using System;
using UnityEngine;

public class ChangeGameState : MonoBehaviour
{
	public Boolean ForceMainState;
	public EGameState State;

	public void Execute()
	{
		if(ForceMainState)
			Game.ChangeMainGameState(State);
		else
			Game.ChangeGameState(State);
	}
}
