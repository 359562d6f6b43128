/*
 * Toggles pause by switching Time.timeScale between 0 and 1; any nonzero scale counts as running.
 */
using UnityEngine;

public class PauseButton : MonoBehaviour {

	public void TogglePause()
	{
		Time.timeScale = Time.timeScale != 0 ? 0 : 1;
	}
}
