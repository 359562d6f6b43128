using UnityEngine;

/// <summary>
/// This script is attached to body parts like arms and legs, allowing the
/// character to tumble like a ragdoll when failing a level.
/// </summary>
public class Limb : MonoBehaviour {
	[System.NonSerialized]
	public bool IsDetached = false;

	/// <summary>
	/// When the character's limb tumbles off-screen, destroy it. Otherwise, it would
	/// stay off-screen forever, and it would accumulate over time.
	/// </summary>
	void Update () {
		if (IsDetached && MainCamera.OutOfView(GetComponent<SpriteRenderer>().bounds))
		{
			DestroyImmediate(gameObject);
		}
	}

    /// <summary>
    /// Collisions are forwarded to the parent Player only while still attached.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (player)
        {
            player.OnLimbCollisionEnter2D(collision);
        }
    }

    void OnCollisionExit2D(Collision2D collision)
    {
        if (player)
        {
            player.OnLimbCollisionExit2D(collision);
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (player)
        {
            player.OnLimbTriggerEnter2D(collider);
        }
    }

    public Player player
    {
        // A detached limb has no parent, so it returns null and events stop being forwarded.
        get { return transform.parent == null ? null : transform.parent.GetComponent<Player>(); }
    }

	Game.StateChangeHandler StateChangeHandler;

    void Awake()
    {
        // Kept so the exact same delegate is removed in OnDestroy.
        Game.Instance.StateChangeEvent += StateChangeHandler = OnStateChange;
    }

    void OnDestroy()
    {
        Game.Instance.StateChangeEvent -= StateChangeHandler;
    }

    public void OnStateChange(Game.State prevState, Game.State newState)
    {
        // Destroy a detached limb when the player starts a new failed level
        // to avoid several ragdoll-like limbs danglind on the screen
        if (newState == Game.State.Playing && IsDetached)
        {
            // DestroyImmediate runs inside the state-change event, removing the limb at once.
            DestroyImmediate(gameObject);
        }
    }
}
