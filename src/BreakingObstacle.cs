/*
 * An obstacle that shatters when the player hits it or when its velocity changes too sharply in
 * one physics step, scattering Resources prefabs inside its collider bounds and an optional
 * explosion before destroying itself.
 */
using UnityEngine;

public class BreakingObstacle : Obstacle {
	public float CrashingAcceleration;
	public GameObject ExplosionPrefab;

	public string[] ContentPrefabs;

	Vector2? prevVelocity = null;

	void Break()
	{
		var box = GetComponent<BoxCollider2D>();

		foreach (var prefab in ContentPrefabs)
		{
			var go = Instantiate(Resources.Load(prefab) as GameObject);
			go.transform.position = transform.position 
				+ new Vector3(Random.Range(-box.bounds.extents.x, box.bounds.extents.x),
					Random.Range(-box.bounds.extents.y, box.bounds.extents.y), 0);
		}

		if (ExplosionPrefab != null)
		{
			var go = Instantiate(ExplosionPrefab);
			go.transform.position = transform.position;
		}

		Destroy(gameObject);
	}

	void FixedUpdate () 
	{
		base.FixedUpdate();
		var rb = GetComponent<Rigidbody2D>();
		var currVelocity = rb.velocity;
		// The first step only records velocity, as there is nothing to compare with yet.
		if (prevVelocity != null)
		{
			// Velocity change per second: from (5, 0) to (1, 0) in a 0.02 s step gives 4 / 0.02 =
			// 200.
			var acceleration = (prevVelocity.Value - currVelocity).magnitude / Time.fixedDeltaTime;
			if (acceleration > CrashingAcceleration)
			{
				Break();
				return;
			}
		}
		prevVelocity = currVelocity;
	}

	public override void HitPlayer (Player plr)
	{
		base.HitPlayer (plr);
		Break();
	}
}
