/*
 * Obstacle that, once it hits the player, turns off all its colliders and then each frame grows,
 * spins, is pushed upward and fades, going from full opacity to transparent within a second.
 */
using UnityEngine;

public class SeaCreature : Obstacle
{
    bool IsHit;

    protected override void Update()
    {
        if (IsHit)
        {
            transform.localScale += transform.localScale * Time.deltaTime;
            transform.Rotate(new Vector3(0, 0, 600 * Time.deltaTime));
            GetComponent<Rigidbody2D>().velocity += new Vector2(0, 10);
            var renderer = GetComponent<SpriteRenderer>();
            renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, Mathf.Clamp01(renderer.color.a - Time.deltaTime));
        }
        base.Update();
    }

    public override void HitPlayer(Player plr)
    {
        // Colliders are switched off only on the first hit; base.HitPlayer still runs on every
        // call.
        if (!IsHit)
        {
            IsHit = true;
            foreach (var collider in GetComponentsInChildren<Collider2D>())
            {
                collider.enabled = false;
            }
        }
        base.HitPlayer(plr);
    }
}
