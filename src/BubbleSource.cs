/*
 * Spawns randomly scaled copies of the Bubble resource at random points of SpawnArea relative to
 * this object.
 */
using UnityEngine;

public class BubbleSource : MonoBehaviour {

	GameObject BubbleModel;
	public float BubblesPerSecond = 10;
	public float MinBubbleScale = 0.1f;
	public float MaxBubbleScale = 1f;
	public Rect SpawnArea = new Rect(0, 0, 0, 0);

	void Awake () {
		BubbleModel = Resources.Load<GameObject>("Bubble");
	}
	
	void Update () {
		// At most one bubble per frame, with chance BubblesPerSecond × deltaTime: 10 × 0.0167 ≈
		// 0.17 at 60 fps, about ten per second; higher rates cap at one per frame.
		if (Random.value < BubblesPerSecond * Time.deltaTime)
		{
			var bubble = GameObject.Instantiate(BubbleModel);
			float scale = Random.Range(MinBubbleScale, MaxBubbleScale);
			bubble.transform.localScale = new Vector3(scale, scale, scale);
			bubble.transform.position = transform.position + new Vector3(Random.Range(SpawnArea.xMin, SpawnArea.xMax), Random.Range(SpawnArea.yMin, SpawnArea.yMax), transform.position.z);
		}
	}
}
