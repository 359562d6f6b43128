/*
 * Pushes a Rigidbody2D forward along x every physics step while its horizontal speed is below a
 * cap, with a force that grows each step it is applied; pushing pauses while the game is in
 * Success.
 */
using UnityEngine;

public class Accelerator : MonoBehaviour {
	public float InitialForce;
	public float ForceIncreaseSpeed;
	public float MaxSpeed;
	public float SpeedBurstMultiplier = 1.5f;
	public bool SpeedScalesWithLevels;

	public float CurrentLevelSpeed
	{
		get {
			// With scaling on, the cap is MaxSpeed times the current level's MaxSpeed, e.g. 10 ×
			// 1.2 = 12.
			return MaxSpeed * (SpeedScalesWithLevels ? LevelData.Current.MaxSpeed : 1);
		}
	}


	float CurrentForce;
	Rigidbody2D body;
	Transform handle;

	void Awake () {
		body = GetComponent<Rigidbody2D>();
		handle = transform.Find("AcceleratorHandle");
		CurrentForce = InitialForce;
	}

	void FixedUpdate () {
		if (!Game.Instance.StateIs(Game.State.Success))
		{
			if (body.velocity.x < CurrentLevelSpeed)
			{
			    if (handle == null) {
			        body.AddForce(new Vector2(CurrentForce, 0));
			    } else {
			        body.AddForceAtPosition(new Vector2(CurrentForce, 0), handle.position);
			    }
				CurrentForce += ForceIncreaseSpeed * Time.fixedDeltaTime;
			}
		}
	}
}
