/*
 * Fires a UnityEvent on each game state change: OnMatchingState when both the old and the new
 * state pass their lists, with an empty list matching any state, and OnNonMatchingState otherwise.
 * Start runs the check once with the current state as both values, so the initial state is
 * applied.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnGameState : MonoBehaviour
{
	public List<Game.State> FromState;
	public List<Game.State> ToState;
	public UnityEngine.Events.UnityEvent OnMatchingState;
	public UnityEngine.Events.UnityEvent OnNonMatchingState;
	
	public Game.StateChangeHandler StateChangeHandler;
	// Use this for initialization
	void Awake ()
	{
		Game.Instance.StateChangeEvent += StateChangeHandler = new Game.StateChangeHandler(ProcessStateChange);
	}

	void OnDestroy ()
	{
		Game.Instance.StateChangeEvent -= StateChangeHandler;
	}

	void Start ()
	{
		ProcessStateChange(Game.Instance.CurrentState, Game.Instance.CurrentState);
	}

	void ProcessStateChange(Game.State fromState, Game.State toState)
	{
		// For example, an empty FromState with ToState [Playing] matches every entry into Playing.
		if ((FromState.Count == 0 || FromState.Contains (fromState)) && 
			(ToState.Count == 0 || ToState.Contains (toState))) 
		{
			OnMatchingState.Invoke ();
		} else {
			OnNonMatchingState.Invoke ();
		}
	}
}
