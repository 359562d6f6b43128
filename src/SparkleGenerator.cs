/*
 * Each frame spawns every sparkle that has come due, one per ShineInterval of fixed time counted
 * from Game.Instance.CurrentStateTime, each launched from this position in a random direction at
 * ShineSpeed.
 */
using UnityEngine;

public class SparkleGenerator : MonoBehaviour
{
    public float ShineInterval = 0.1f;
    public int ShineCount = 47;
    public float ShineSpeed = 15;

    private float lastSpawn;
    private GameObject Shine;

    private void Awake()
    {
        Shine = Resources.Load<GameObject>("SpeedBurstParticle");
    }

    void Update()
    {
        float now = Time.fixedTime;
        // With the defaults and a start at T, the window ends at T + 4.65, allowing spawns at T
        // through T + 4.6: exactly 47, even when one frame catches up several.
        float start = Mathf.Max(Game.Instance.CurrentStateTime, lastSpawn + ShineInterval);
        float end = Mathf.Min(now, Game.Instance.CurrentStateTime + ShineInterval * (ShineCount - 0.5f));
        for (float at = start; at < end; at += ShineInterval)
        {
            GameObject sparkle = Object.Instantiate(Shine);
            sparkle.transform.position = transform.position;
            float angle = Random.Range(0f, 2 * Mathf.PI);
            sparkle.GetComponent<Rigidbody2D>().velocity = ShineSpeed * new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
            lastSpawn = at;
        }
    }
}
