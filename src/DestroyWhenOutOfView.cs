/*
 * Destroys its object once it is left of the camera's position and MainCamera.OutOfView reports
 * every child SpriteRenderer out of view.
 */
using UnityEngine;

public class DestroyWhenOutOfView : MonoBehaviour {

    public bool AllowExistenceOutOfView = false;
    
	// Update is called once per frame
	protected void Update () {
        if (!AllowExistenceOutOfView && Camera.main != null)
		{
			if (transform.position.x < Camera.main.transform.position.x)
			{
				// With no SpriteRenderers the loop never runs, so the object is destroyed as soon
				// as it passes the camera's x.
				bool shouldDestroy = true;
				foreach (var spr in GetComponentsInChildren<SpriteRenderer>())
				{
                    if (!MainCamera.OutOfView(spr.bounds))
                    {
                        shouldDestroy = false;
                        break;
                    }
				}

				if (shouldDestroy)
					Destroy(gameObject);
			}
		}
	}
}
