/*
 * On start, adds an outward velocity to every rigidbody within Radius on layers that collide with
 * this object's layer, then raises the static Event.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {
    public delegate void Handler();

    public static event Handler Event;

	public bool ShakeCamera = false;

    public float Radius = 20f;
    public float Force = 100f;


	void Start () {
		var maskFlag = 0;
		for (int i = 0; i < 32; i++)
		{
			if (!Physics2D.GetIgnoreLayerCollision(gameObject.layer, i))
				maskFlag |= 1 << i;
		}
		foreach (var hit in Physics2D.CircleCastAll(transform.position, Radius, Vector2.zero, 0, maskFlag))
		{
			if (hit.rigidbody != null) {
				Vector2 delta = hit.transform.position - transform.position;
				Vector2 normalizedDelta = delta.normalized;
				// Push falls off linearly: at distance 5 with Radius 20, multi is 0.75, so Force
				// 100 adds 75.
				var multi = Mathf.Clamp01(1-(delta.magnitude/Radius));
				// Bodies with a Limb child are pushed straight up instead.
				if (hit.rigidbody.GetComponentInChildren<Limb>() != null)
					normalizedDelta = new Vector2(0, 1);
				hit.rigidbody.velocity += normalizedDelta * multi * Force;
			}
		}

        if (Event != null)
        {
            Event();
        }
	}

}
