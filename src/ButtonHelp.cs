/*
 * A hint object that hides itself at start; once enabled it stays visible for SecondsVisible
 * seconds of fixed time, or until the game leaves Playing.
 */
using UnityEngine;

public class ButtonHelp : MonoBehaviour {
	public static ButtonHelp Instance;

	ButtonHelp()
	{
		Instance = this;
	}

	void Awake () {
		gameObject.SetActive(false);
	}

	float ActivatedAt;
	public float SecondsVisible;

	void OnEnable () {
		ActivatedAt = Time.fixedTime;
	}

	void Update () {
		if (Time.fixedTime > ActivatedAt + SecondsVisible || !Game.Instance.StateIs(Game.State.Playing))
		{
			gameObject.SetActive(false);
		}
	}
}
