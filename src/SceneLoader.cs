/*
 * Loads SceneToLoad through Load, which can also be called directly. Update triggers it while the
 * primary mouse button is down if TapToLoad is set, or once AutomaticallyLoadSceneAfter seconds
 * have passed since Start; a value of 0 or less turns off the timer.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour {

	public float AutomaticallyLoadSceneAfter;
	public string SceneToLoad;
	public bool TapToLoad;

	private float StartedAt;

	void Start() {
		StartedAt = Time.fixedTime;
	}

	public void Load() {
		SceneManager.LoadScene(SceneToLoad);
	}
	
	void Update () {
		if (TapToLoad && Input.GetMouseButton(0) || AutomaticallyLoadSceneAfter > 0 && Time.fixedTime > StartedAt + AutomaticallyLoadSceneAfter) {
			Load();
		}
	}
}
