/*
 * Destroys the bubble when it enters a trigger object named "Air" or collides with anything.
 */
using UnityEngine;

public class Bubble : MonoBehaviour {

	void OnTriggerEnter2D(Collider2D collider)
	{
		if(collider.gameObject.name=="Air")
			Destroy(gameObject);
	}

	void OnCollisionEnter2D(Collision2D collision)
	{
		Destroy(gameObject);
	}
}
