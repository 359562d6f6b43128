/*
 * Turns the attached sparkle generator on only while the game state is Success.
 */
using UnityEngine;

public class Propeller : MonoBehaviour {
	SparkleGenerator Sparkler;

	void Awake() {
		Sparkler = GetComponent<SparkleGenerator>();
	}
	
	void Update () {
		Sparkler.enabled = Game.Instance.StateIs(Game.State.Success);
	}
}
