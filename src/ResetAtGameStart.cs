/*
 * Records this object's position and local rotation at wake. When Playing starts at level 1, it
 * restores them and stops every Rigidbody2D on this object and its children, so the first level
 * always starts from the same pose.
 */
using UnityEngine;

public class ResetAtGameStart : MonoBehaviour {

	private Game.StateChangeHandler StateChangeHandler;

	Vector3 InitialPosition;
	Quaternion InitialRotation;

	void Awake() {
		InitialPosition = transform.position;
		InitialRotation = transform.localRotation;
		Game.Instance.StateChangeEvent += StateChangeHandler = OnStateChange;
	}

	void OnDestroy() {
		Game.Instance.StateChangeEvent -= StateChangeHandler;
	}
	
	void OnStateChange(Game.State prevState, Game.State newState) {
		if (newState == Game.State.Playing && Game.Instance.CurrentLevel == 1) {
			transform.position = InitialPosition;
			transform.localRotation = InitialRotation;
			foreach (var limb in transform.GetComponentsInChildren<Rigidbody2D>()) {
				limb.velocity = Vector2.zero;
				limb.angularVelocity = 0f;
			}
		}
	}
}
