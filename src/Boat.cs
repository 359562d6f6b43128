/*
 * Publishes the most recently constructed Boat as the static Instance, which Game reads.
 */
using UnityEngine;

public class Boat : MonoBehaviour {
    public static Boat Instance;

    Boat()
    {
        Instance = this;
    }
}
