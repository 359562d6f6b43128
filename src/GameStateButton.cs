/*
 * Shows a UI element by scaling it to 1 DelayUntilShown seconds after the game enters
 * EnabledState, and collapses it to scale 0 DelayUntilHidden seconds after it leaves. Each press
 * counts as a use; after MaximumUsesPerGame uses (0 means no limit) it is not shown again until a
 * new game starts at level 1.
 */
using UnityEngine;

public class GameStateButton : MonoBehaviour {
	public Game.State EnabledState;
	public Game.State TargetState;

	public float DelayUntilShown = 3f;
	public float DelayUntilHidden = 0f;

	public int MaximumUsesPerGame;
	int UsesPerThisGame;


	// If these are declared static, some of the buttons will be invisible on the web version >___<
	float? StateReachedAt;
	float? StateLeftAt;

	Game.StateChangeHandler StateChangeHandler;

	void Awake () {
		if (Game.Instance.StateIs(EnabledState))
		{
			transform.localScale = new Vector3(1f, 1f, 1f);
		}
		else
		{
			transform.localScale = new Vector3(0f, 0f, 0f);
		}
		// The delegate is kept so OnDestroy can unsubscribe the same instance.
		Game.Instance.StateChangeEvent += StateChangeHandler =OnStateChange;
	}

	void OnDestroy()
	{
		Game.Instance.StateChangeEvent -= StateChangeHandler;
	}

	void OnStateChange(Game.State prevState, Game.State newState)
	{
		// CurrentLevel is already updated when this event fires, so this matches the first level
		// of a fresh game.
		if (newState == Game.State.Playing && Game.Instance.CurrentLevel == 1)
		{
			UsesPerThisGame = 0;
		}
	}

	void Update () {
		if (Game.Instance.StateIs(EnabledState))
		{
			if (StateReachedAt == null)
				StateReachedAt = Time.fixedTime;
			StateLeftAt = null;
		}
		else
		{
			if (StateLeftAt == null)
				StateLeftAt = Time.fixedTime;
			StateReachedAt = null;
		}
		if (StateReachedAt != null && ((float)StateReachedAt + DelayUntilShown) < Time.fixedTime)
		{
			if (MaximumUsesPerGame == 0 || UsesPerThisGame < MaximumUsesPerGame)
            {
    			transform.localScale = new Vector3(1f, 1f, 1f);
            }
		}
		if (StateLeftAt != null && ((float)StateLeftAt + DelayUntilHidden) < Time.fixedTime)
		{
			transform.localScale = new Vector3(0f, 0f, 0f);
		}
	}
    
    public void ShowAdAndChangeState()
	{
		      // PlayAVideo pauses time only when a video is available; either way the state change
		      // follows at once, without waiting for the video.
		      GameObject.Find("Ads").GetComponent<Ads>().PlayAVideo();
              ChangeStateTo();
	}

	public void ChangeStateTo()
	{
		UsesPerThisGame++;
		Game.Instance.CurrentState = TargetState;
	}
}
