/*
 * An obstacle that, when the player hits it, runs the consumable effect of its Type before the
 * base hit handling.
 */
using UnityEngine;

public class ConsumableObstacle : Obstacle {
	Consumable MyConsumable;
	
	public Consumable.Type Type;

	void Start()
	{
		MyConsumable = new Consumable();
		MyConsumable.MyType = Type;
	}

	public override void HitPlayer (Player plr)
	{
        MyConsumable.Consume(plr);
		base.HitPlayer (plr);
	}
}
