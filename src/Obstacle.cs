/*
 * Moves an obstacle left at Speed through its Rigidbody2D and pays MoneyOnBypass once after the
 * player passes it. HitPlayer applies the contact effects: spawning a prefab, money, flying text,
 * a hit sound, Failure, dismemberment and self-destruction. HitPlayer also starts a contact timer;
 * Update plays one random contact sound if the contact lasts PlayerContactSoundThreshold seconds,
 * unless DisengagePlayer clears the timer first. Entering Playing destroys the obstacle unless
 * AllowExistenceOutOfView is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Obstacle : DestroyWhenOutOfView
{
	public float Speed;

	Game.StateChangeHandler StateChangeHandler;
	void OnStateChange(Game.State prevState, Game.State newState)
	{
		// Entering Playing clears obstacles left over from the previous attempt.
		if (!AllowExistenceOutOfView && newState == Game.State.Playing)
		{
			SelfDestruct();
		}
	}
	void Awake()
	{
		Game.Instance.StateChangeEvent += StateChangeHandler = new Game.StateChangeHandler(OnStateChange);
	}

	void OnDestroy()
	{
		Game.Instance.StateChangeEvent -= StateChangeHandler;
	}

	void SelfDestruct()
	{
		Destroy(gameObject);
	}

	protected void FixedUpdate()
	{
		if (Game.Instance.StateIs(Game.State.Failure) && CauseOfDeath != Player.CauseOfDeath.None)
		{
			// After Failure a lethal obstacle stops being a trigger, so it collides as a solid
			// body.
			GetComponent<Collider2D>().isTrigger = false;
		}
		if (Speed != 0)
		{
			var body = GetComponent<Rigidbody2D>();
			if (body != null)
			{
				// Only the horizontal velocity is set; the vertical velocity is kept.
				body.velocity = new Vector3(-Speed, body.velocity.y);
			}
		}
	}
	protected virtual void Update()
	{
		if (MoneyOnBypass > 0)
		{
			if (transform.position.x < Player.Instance.transform.position.x)
			{
				Game.Instance.AddMoney(MoneyOnBypass, gameObject);
				// Zeroed so that the bypass reward is paid only once.
				MoneyOnBypass = 0;
			}
		}

		if (TouchedPlayerSince != null && (Time.fixedTime - TouchedPlayerSince.Value) >= PlayerContactSoundThreshold && PlayerContactSounds.Count > 0)
		{
			// Cleared so that the sound plays once per contact; HitPlayer restarts the timer only
			// when it is null.
			TouchedPlayerSince = null;
			AudioClip clip = PlayerContactSounds[UnityEngine.Random.Range(0, PlayerContactSounds.Count)];
			OneShotAudio.Play(clip, "toolongcontact");
		}
		base.Update();
	}
	float? TouchedPlayerSince;
	public List<AudioClip> PlayerContactSounds;
	public float PlayerContactSoundThreshold = 3;

	public Player.CauseOfDeath CauseOfDeath = Player.CauseOfDeath.Crash;
	public void DisengagePlayer(Player plr)
	{
		TouchedPlayerSince = null;
	}

	public List<AudioClip> HitSounds;
	public string AudioContext;
	float? AudioPlayingUntil;
	public int MoneyOnBypass;
	public int MoneyOnHit;
	public string TextOnHit;
	public string CreatePrefabOnHit;
	public bool DestroyOnContact;
	public bool DismemberOnContact;
	public virtual void HitPlayer(Player plr)
	{
		if (TouchedPlayerSince == null)
		{
			TouchedPlayerSince = Time.fixedTime;
		}
		if (CreatePrefabOnHit.Length > 0)
		{
			GameObject o = Instantiate(Resources.Load(CreatePrefabOnHit) as GameObject);
			o.transform.position = this.transform.position;
		}
		if (MoneyOnHit > 0)
		{
			Game.Instance.AddMoney(MoneyOnHit, gameObject);
			// Money and text are cleared after the first hit so that repeated contact does not
			// repeat them.
			MoneyOnHit = 0;
		}
		if (TextOnHit != string.Empty)
		{
			GameObject.Find("Canvas").GetComponent<TextOverlay>().QueueFlyingTextLabel(TextOnHit, 0);
			TextOnHit = string.Empty;
		}
		if (HitSounds.Count > 0)
		{
			// A new hit sound waits until the previous clip's length has passed.
			if (AudioPlayingUntil == null || AudioPlayingUntil.Value < Time.fixedTime)
			{
				AudioClip clip = HitSounds[UnityEngine.Random.Range(0, HitSounds.Count)];
				if (clip != null)
				{
					OneShotAudio.Play(clip, AudioContext);
					AudioPlayingUntil = Time.fixedTime + clip.length;
				}
			}
		}
		// None marks a harmless obstacle; any other cause sets Failure and records that cause on
		// the player.
		if (CauseOfDeath != Player.CauseOfDeath.None)
		{
			Game.Instance.CurrentState = Game.State.Failure;
			plr.CurrentCauseOfDeath = CauseOfDeath;
		}

		if (DismemberOnContact)
		{
			plr.DismemberRandom();
		}

		if (DestroyOnContact)
		{
			SelfDestruct();
		}
	}
}
