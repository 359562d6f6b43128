using UnityEngine;

public class PropellerArrow : MonoBehaviour {

	void Update () {
		// Unsigned angle from up toward the player, so the arrow never turns past 180 degrees.
		transform.eulerAngles = new Vector3(0, 0, Vector3.Angle(new Vector3(0, 1, 0), Player.Instance.transform.position - transform.position));
	}
}
