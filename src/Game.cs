/*
 * Holds the single game state machine plus level, credits and money. Setting CurrentState applies
 * side effects in order: level advance or reset on entering Playing, money reset after Failure,
 * menu reset, player and boat visibility, then the new state, its timestamp and StateChangeEvent;
 * Retrying chains straight into Playing. AddMoney updates running and score money and raises
 * MoneyEvent.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Game : MonoBehaviour {
    [System.NonSerialized]
    public int SessionFailureCount = 0;

	/// <summary>
	/// Values are bit flags, so StateIs can test several at once; EndOfLevel is Success | Failure =
	/// 12.
	/// </summary>
	public enum State
	{
		None          = 0,
		Menu          = 1,
		Playing       = 2,
		Success       = 4,
		Failure       = 8,
		Reincarnating = 16,
		Retrying      = 32,
		Quit          = 64,

		GameStarting  = 256,
		TimeOut       = 512,
        Tutorial      = 1024,

		EndOfLevel    = Success | Failure,
	}
	private State currentState = State.None;
	public State CurrentState
	{
		set {
			if (currentState != value)
			{
                // convention: change CurrentLevel before changing to the Playing state!
				if ((currentState & State.Playing) == 0 && (value & State.Playing) != 0)
                {
					if (currentState == State.Success)
                    {
						CurrentLevel++;
                    }
					else if (currentState == State.Failure)
					{
                        SessionFailureCount++;
						CurrentLevel = 1;
                        Credits = 1;
                        Score.Current.Money = 0;
					}

					// The baseline is 0 after Failure; Money itself is cleared just below, where
					// the old state is still current.
					MoneyBeforeCurrentLevel = (currentState & State.Failure) == 0 ? Money : 0;
					currentLevelTime = Time.fixedTime;
				}
				
				// Leaving Failure for a non-end state clears Money; after Failure to Retrying, the
				// chained Retrying to Playing keeps the level and takes that 0 as baseline.
				if (StateIs(State.Failure) && ((value & State.EndOfLevel) == 0))
				{
					Money = 0;
				}

                if ((value & State.Menu) != 0)
                {
                    PreviousLevel = CurrentLevel = 1;
                    Credits = 1;
                }
                
                foreach (var obj in PlayTimeObjects)
                {
                    // Player and boat are hidden during Menu, GameStarting and Tutorial and shown
                    // in every other state.
                    obj.SetActive((value & (Game.State.Menu | Game.State.GameStarting | Game.State.Tutorial)) == 0);
                }

				var prevState = currentState;
				currentState = value;
				CurrentStateTime = Time.fixedTime;
				if (StateChangeEvent != null)
					StateChangeEvent(prevState, currentState);
				
				// Listeners get two events here, prev to Retrying then Retrying to Playing; the
				// nested set sees Retrying as current, so the level is not changed.
				if (value == State.Retrying)
				{
					Credits--;
					CurrentState = State.Playing;
				}
				if (value == State.Quit)
				{
					Application.Quit();
				}
			}
		}
		get { return currentState; }
	}

	public int CurrentLevel
	{
		get { return Score.Current.Level; }
		set { Score.Current.Level = value; }
	}

	public float CurrentStateTime {get;private set;}
	float currentLevelTime;

	public delegate void StateChangeHandler(State prevState, State newState);
    public event StateChangeHandler StateChangeEvent;

	public const float NextLevelDelay = 3.0f;

	/// <summary>
	/// How long the end-of-level states last: Success until the next level, Failure until the
	/// flash toward black is done.
	/// </summary>
	public static class EndOfLevel
	{
		public const float Duration = NextLevelDelay;
		public const float FailDuration = 1f;
	}

	GameObject[] PlayTimeObjects;

	public const int CreditsPerGame = 1;
	public int Credits;

	Game()
	{
		Instance = this;
	}

    [NonSerialized]
	public int Money = 0;
    [NonSerialized]
	public int MoneyBeforeCurrentLevel = 0;
    [NonSerialized]
    public int PreviousLevel = 1;

	void Awake()
	{
		Application.targetFrameRate = 60;
		// Relies on Player.Instance and Boat.Instance being set before this runs.
		PlayTimeObjects = new GameObject[]{Player.Instance.gameObject, Boat.Instance.gameObject};
        // Going from None to Menu runs the menu reset, so play starts at level 1 with one credit.
        CurrentState = State.Menu;
	}

    public delegate void MoneyHandler(int money, Vector2? pos);
    public event MoneyHandler MoneyEvent;

    public void AddMoney(int money)
    {
        Money += money;
        // Only gains count toward the score's money; a negative amount lowers Money alone.
        if (money > 0)
        {
            Score.Current.Money += money;
        }
        if (money != 0)
        {
            MoneyEvent(money, null);
        }
    }
    
    public void AddMoney(int money, Vector2 pos)
    {
        Money += money;
        if (money > 0)
        {
            Score.Current.Money += money;
        }
        if (money != 0)
        {
            MoneyEvent(money, pos);
        }
    }

	public void AddMoney(int money, GameObject obj)
	{
		Money += money;
        if (money > 0)
        {
            Score.Current.Money += money;
        }
        if (MoneyEvent != null)
        {
            // Turns the world position into a screen fraction: pixel (960, 540) on a 1920×1080
            // view gives (0.5, 0.5). This overload raises the event even for zero.
            var screenPos = (Vector2)Camera.main.WorldToScreenPoint(obj.transform.position);
            MoneyEvent(money, new Vector2(screenPos.x / Camera.main.pixelWidth, screenPos.y / Camera.main.pixelHeight));
        }
	}

	public int CurrentLevelMoney
	{
		get { return (Instance.Money - Instance.MoneyBeforeCurrentLevel); }
	}

	public static Game Instance { get; private set; }

	public bool StateIs(State s)
	{
		return (CurrentState & s) != 0;
	}

	public float CurrentStateAge
	{
		get { return Time.fixedTime - CurrentStateTime; }
	}

	public float CurrentLevelAge
	{
		get { return Time.fixedTime - currentLevelTime; }
	}
}
