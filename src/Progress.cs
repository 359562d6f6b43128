/*
 * Runs the level countdown and its on-screen bar. A new Playing state loads the limits from
 * LevelData.Current, and Playing counts down to TimeOut. TimeOut becomes Failure after GracePeriod
 * seconds, and Success pays out the remaining time once. Near the end, an alarm marker blinks and
 * beeps.
 */
using UnityEngine;
using UnityEngine.UI;

public class Progress : MonoBehaviour {

	public float AlarmWhenLessTimeThan = 3.0f;
	public float InitialAlarmFreq = 1.0f;
	public float FinalAlarmFreq = 10.0f;
	
	[System.NonSerialized]
	public float MaxTime;
	[System.NonSerialized]
	public float TimeLeft;

	public int PointsPerSecondRemaining = 100;

	public float GracePeriod = 2f;

	private Image TimeLeftBar;
	private Image TimeLeftAlarmImage;
	private AudioSource TimeLeftAlarmSound;

	bool PlayAlarmSound;

	/// <summary>
	/// Latch so the success payout happens only once; it is cleared whenever play resumes.
	/// </summary>
	bool Flushing;

	private Game.StateChangeHandler StateChangeHandler;

	public static Progress Instance{ get{ return instance; } }
	private static Progress instance;

	void Awake() {
		instance = this;
		TimeLeftBar = GameObject.Find("TimeLeftBar").GetComponent<Image>();
		TimeLeftAlarmImage = GameObject.Find("TimeLeftAlarm").GetComponent<Image>();
		TimeLeftAlarmSound = GameObject.Find("TimeLeftAlarm").GetComponent<AudioSource>();
		PlayAlarmSound = true;
		Game.Instance.StateChangeEvent += StateChangeHandler = OnStateChange;
	}

	void OnDestroy() {
		Game.Instance.StateChangeEvent -= StateChangeHandler;
	}

	void OnStateChange(Game.State prevState, Game.State newState) {
		if (newState == Game.State.Playing) {
			MaxTime = LevelData.Current.MaxTime;
			TimeLeft = LevelData.Current.InitialTime;
		}
	}
	
	void Update () {
		if (Game.Instance.StateIs(Game.State.Playing)) {
			Flushing = false;
			TimeLeft -= Time.deltaTime;
			if (TimeLeft <= 0) {
				Game.Instance.CurrentState = Game.State.TimeOut;
			}
		} else if (Game.Instance.StateIs(Game.State.TimeOut)) {
			if (Game.Instance.CurrentStateAge > GracePeriod) {
				Game.Instance.CurrentState = Game.State.Failure;
			}
		} else if (Game.Instance.StateIs(Game.State.Success) && !Flushing) {
			Flushing = true;
			var rt = TimeLeftBar.GetComponent<RectTransform>();
			// Pays TimeLeft times PointsPerSecondRemaining, so 2.5 s at 100 pays 250, shown where
			// the bar's fill ends, at its vertical middle.
			Game.Instance.AddMoney((int)(TimeLeft * PointsPerSecondRemaining), new Vector2(rt.anchorMin.x + (rt.anchorMax.x - rt.anchorMin.x) * TimeLeft / MaxTime, (rt.anchorMin.y + rt.anchorMax.y) / 2));
		}
		TimeLeftBar.fillAmount = TimeLeft / MaxTime;

		// Blink phase: with e = AlarmWhenLessTimeThan - TimeLeft, this is the integral of a rate
		// that rises linearly from InitialAlarmFreq to FinalAlarmFreq over the alarm window. The
		// marker shows on even rounded values. With the defaults, e = 2 gives 1.5*4 + 2 = 8, so it
		// shows; e = 1.2 gives 3.36, which rounds to 3, so it is hidden.
		if (Game.Instance.StateIs(Game.State.Playing) && TimeLeft < AlarmWhenLessTimeThan && Mathf.RoundToInt((FinalAlarmFreq - InitialAlarmFreq) / (2f * AlarmWhenLessTimeThan) * Mathf.Pow(AlarmWhenLessTimeThan - TimeLeft, 2) + InitialAlarmFreq * (AlarmWhenLessTimeThan - TimeLeft)) % 2 == 0) {
			TimeLeftAlarmImage.rectTransform.anchoredPosition = new Vector2(TimeLeftBar.rectTransform.rect.width * (TimeLeft / MaxTime), TimeLeftAlarmImage.rectTransform.anchoredPosition.y);
			TimeLeftAlarmImage.enabled = true;
			// One beep per visible stretch; hiding the marker rearms it.
			if (PlayAlarmSound) {
				TimeLeftAlarmSound.Play();
				PlayAlarmSound = false;
			}
		} else {
			TimeLeftAlarmImage.enabled = false;
			PlayAlarmSound = true;
		}
	}
}
