/*
 * Spawns Prefab as a child at this object's position when this object wakes.
 */
using UnityEngine;

public class PrefabLink : MonoBehaviour {

	public GameObject Prefab;
	

	void Awake() {
		var obj = Instantiate(Prefab);
		obj.transform.SetParent(transform);
		obj.transform.position = transform.position;
	}
}
