/*
 * Restarts the "vhs" clip from its first frame on each explosion and when the game enters Playing
 * or Failure. While the game is in Menu, the clip also restarts whenever it finishes, so it loops.
 */
using UnityEngine;

public class Vhs : MonoBehaviour {

	Animator Anim;

	Explosion.Handler ExplosionHandler;
	Game.StateChangeHandler StateChangeHandler;

	void Awake()
	{
		Explosion.Event += ExplosionHandler = OnExplosion;
		Game.Instance.StateChangeEvent += StateChangeHandler = OnStateChange;
		Anim = GetComponent<Animator>();
	}
	void OnDestroy()
	{
		Explosion.Event -= ExplosionHandler;
		Game.Instance.StateChangeEvent -= StateChangeHandler;
	}
	void Update()
	{
		if (Game.Instance.StateIs(Game.State.Menu))
		{
			// A normalizedTime of 1 or more means layer 0 has played to the end.
			if (Anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
			{
				Play();
			}
		}

	}

	void Play()
	{
		Anim.Play("vhs", 0, 0);
	}
	void OnExplosion()
	{
		Play();
	}
	void OnStateChange(Game.State prevState, Game.State newState)
	{
		if (newState == Game.State.Playing || newState == Game.State.Failure)
		{
			Play();
		}
	}
}
