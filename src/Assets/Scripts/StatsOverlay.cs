/*
 * Shows FPS and network ping while a Quantum game is running, and hides both otherwise. Each frame
 * adds a sample to two running averages, and every UpdateInterval seconds of unscaled time the
 * averages are shown and reset. Visibility follows the user settings. Through IState, the
 * overlay's GameObject is switched on and off for the game states listed in ActiveStates.
 */
using System.Collections.ObjectModel;
using UnityEngine;
using Rewired;

public class StatsOverlay : MonoBehaviour, IState
{	
	public EGameState[] ActiveStates;

	public Canvas Canvas;
	public GameObject FPSRoot;
	public MultiText FPS;
	public GameObject NetworkPingRoot;
	public MultiText NetworkPing;
	
	public float UpdateInterval;
	
	Stat FPSStat;
	Stat NetworkPingStat;
	
	float _nextUpdate;

	void Update()
	{
		ReadOnlyCollection<Rewired.Player> rwPlayers = InputHandler.RewiredPlayers.AsReadOnly(); //will call the construction if not done

		if (Game.Current.ActiveWorld?.QuantumGame != null)
		{
			var game = Game.Current.ActiveWorld?.QuantumGame;
			
			float frameTime = Time.unscaledDeltaTime;
			// Adds one frame over its duration, so the average is frames per second; for example,
			// 30 frames of 0.02 s give 30 / 0.6 = 50.
			FPSStat.Update(1, frameTime);
			// Adds one ping sample per frame, so the average is mean ping over the interval.
			NetworkPingStat.Update(game.Session.Stats.Ping, 1);
			
			if (_nextUpdate <= Time.unscaledTime)
			{
				bool showFPS = UserSettings.ShowFPS;
				// The ping average is read and cleared every interval even when hidden, but the
				// FPS average is cleared only when it is shown.
				int roundedPing = Mathf.RoundToInt(NetworkPingStat.GetValueAndClear());
				// A rounded ping of 0 hides the ping display even when the setting is on.
				bool showNetworkPing = roundedPing > 0 && UserSettings.ShowPing;
				
				FPSRoot.SetActive(showFPS);
				NetworkPingRoot.SetActive(showNetworkPing);
				
				if (showFPS)
					FPS.Text = "FPS:  " + Mathf.RoundToInt(FPSStat.GetValueAndClear());
				if (showNetworkPing)
					NetworkPing.Text = "Ping: " + MathUtil.ToStringCached(roundedPing);
				
				_nextUpdate = Time.unscaledTime + UpdateInterval;
			}
		}
		else
		{
			FPSRoot.SetActive(false);
			NetworkPingRoot.SetActive(false);
		}
	}

	//----- IState implementation
	public int Priority { get { return 50; } }

	/// <summary>
	/// Plain membership test against ActiveStates; isAllreadyActive does not affect the result.
	/// </summary>
	public bool IsActiveDuringState(EGameState state, bool isAllreadyActive)
	{
		for (int i = 0; i < ActiveStates.Length; i++)
		{
			if (state == ActiveStates[i])
				return true;
		}
		return false;
	}

	public void StateEnter(EGameState previousState, EGameState currentState)
	{
		this.gameObject.SetActive(true);
	}

	public void StateExit(EGameState previouseState, EGameState currentState)
	{
		this.gameObject.SetActive(false);
	}
	public void Init()
	{
	}

	public void StateChange(EGameState previouseState, EGameState currentState)
	{
	}
	public void StateUpdate(UIInput uiInput)
	{
	}

	/// <summary>
	/// Running ratio of summed values to summed denominators; reading it resets both to zero.
	/// </summary>
	struct Stat
	{
		public float AggregateValue;
		public float Denominator;
		
		public void Update(float value, float denominator)
		{
			AggregateValue += value;
			Denominator += denominator;
		}
		public float GetValueAndClear()
		{
			float valueToReturn = AggregateValue / Denominator;
			AggregateValue = Denominator = 0;
			return valueToReturn;
		}
	}
}
