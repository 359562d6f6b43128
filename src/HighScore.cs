/*
 * Rewrites its Text every frame with the best level and money from Score.HighScore.
 */
using UnityEngine;
using UnityEngine.UI;

public class HighScore : MonoBehaviour {
	void Update () {
		GetComponent<Text>().text = string.Format("NEW BEST LEVEL {0} / {1}", Score.HighScore.Level, Score.HighScore.Money);
	}
}
