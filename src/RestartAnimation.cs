/*
 * Plays the named Animator state from its beginning, on whichever layer holds it.
 */
using UnityEngine;

public class RestartAnimation : MonoBehaviour {
	
	public void Restart(string state) {
		GetComponent<Animator>().Play(state, -1, 0f);
	}
}
