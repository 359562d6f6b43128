/*
 * Waits for the layer-0 animation to end and the audio to stop, then runs the chosen action once:
 * it destroys the whole hierarchy, quits, or sets the game state. A missing Animator or
 * AudioSource counts as finished.
 */
using UnityEngine;

public class WhenAnimationComplete : MonoBehaviour
{
	public enum ActionType
	{
		DestroyObject,
		ChangeState,
		Quit
	}

	Animator anim;
	AudioSource audioSrc;

	public ActionType Action;
	public Game.State TargetState;
	bool WasCompleted;

	void Start()
	{
		anim = this.GetComponent<Animator>();
		audioSrc = this.GetComponent<AudioSource>();
	}
	void Update()
	{
		bool complete = true;
		if (anim != null)
		{
			if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
			{
				complete = false;
			}
		}
		if (audioSrc != null)
		{
			if (audioSrc.isPlaying)
			{
				complete = false;
			}
		}
		// WasCompleted makes this fire only on the frame where completion begins, and again only
		// if playback restarts and ends once more.
		if (complete && !WasCompleted)
		{
			switch (Action)
			{
				case ActionType.DestroyObject:
					var obj = this.transform;
					// Walks up to the root so the entire hierarchy is destroyed, not just this
					// child.
					while (obj.parent != null)
					{
						obj = obj.parent;
					}
					GameObject.Destroy(obj.gameObject);
					break;
				case ActionType.Quit:
					Application.Quit();
					break;
				case ActionType.ChangeState:
					Game.Instance.CurrentState = TargetState;
					break;
			}
		}
		WasCompleted = complete;
	}
}
