/*
 * A trigger zone of type Air or Water that sets the matching TouchesAir or TouchesWater flag on a
 * Player entering it and clears it on exit. Colliders without a Player component are ignored.
 */
using UnityEngine;

public class Environment : MonoBehaviour {

    public enum EnvironmentType
    {
        Air,
        Water
    }

    public EnvironmentType Type;

    public void OnTriggerEnter2D(Collider2D collider)
    {
        var plr = collider.GetComponent<Player>();
        if (plr != null)
        {
            switch (Type)
            {
                case EnvironmentType.Air:
                    plr.TouchesAir = true;
                    break;
                case EnvironmentType.Water:
                    plr.TouchesWater = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Exiting one zone clears the flag even if the player still overlaps another zone of the same
    /// type.
    /// </summary>
    public void OnTriggerExit2D(Collider2D collider)
    {
        var plr = collider.GetComponent<Player>();
        if (plr != null)
        {
            switch (Type)
            {
                case EnvironmentType.Air:
                    plr.TouchesAir = false;
                    break;
                case EnvironmentType.Water:
                    plr.TouchesWater = false;
                    break;
            }
        }
    }
}
