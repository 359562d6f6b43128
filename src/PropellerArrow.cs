using UnityEngine;

public class PropellerArrow : MonoBehaviour {

	void Update () {
		// Signed angle from up toward the player, counterclockwise for a player on the left.
		transform.eulerAngles = new Vector3(0, 0, Vector2.SignedAngle(new Vector3(0, 1, 0), Player.Instance.transform.position - transform.position));
	}
}
