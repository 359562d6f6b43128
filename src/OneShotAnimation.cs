using UnityEngine;

/// <summary>
/// Follows the camera and removes itself once its first layer's animation completes one pass.
/// </summary>
public class OneShotAnimation : MonoBehaviour
{
	Animator Anim;

	// Use this for initialization
	void Start ()
	{
		Anim = GetComponentInChildren<Animator>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
		{
			DestroyImmediate(gameObject);
		}
		else
		{
			transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, transform.position.z);
		}
	}
}
