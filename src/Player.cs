/*
 * Drives the swimmer from the game state, player input and the touch flags TouchesWater and
 * TouchesAir, which this class never sets itself. From these it swims, dives, double-jumps and
 * boosts. It cuts limbs off by cloning each one into a free physics body and hiding the original.
 * OnStateChange resets the body and reattaches all five limbs when a level starts. Update,
 * FixedUpdate and the collision callbacks then share IsJumping, the touch flags, the attached-limb
 * list and the speed burst deadline. Losing every limb ends the level as a success, and Scream's
 * priority rule decides which sound may interrupt another.
 */
using UnityEngine;
using System.Collections.Generic;

public class Player : MonoBehaviour {
	
	public enum CauseOfDeath {None, Crash, Entangle};

	public static Player Instance;
	/// <summary>
	/// Every tracked limb, filled in Awake with the head first, so index 0 of AttachedLimbs is the
	/// head for as long as the head stays attached.
	/// </summary>
	private List<GameObject> Limbs;
	/// <summary>
	/// Limbs still on the body. It is copied from Limbs when play starts and shrunk by Dismember;
	/// reaching zero makes Update end the level as a success.
	/// </summary>
	private List<GameObject> AttachedLimbs;
	private Dictionary<string, float> InitialLimbMass;

	public float BladeDismembermentTime = 1f;

	public float DiveDepth = -5f;
	public float DiveForce = 500f;
	public Vector2 JumpVelocity = new Vector2(10f, 50f);
	public float JumpTime = 1f;
	public float DiveTime = 0.5f;
	public float SwimSpeed = 16f;
	public float MaxDepth = -13f;
	public float BombComboTimeLimit = 5f;
	private bool PerfectCrush = true;
	private Vector3 InitialDistanceFromShip;

	private AudioSource Audio;
	private float? DeathTime;

	public List<AudioClip> JumpSounds;
	public List<AudioClip> DismembermentSounds;
	public List<AudioClip> DecapitationSounds;
	public List<AudioClip> SplashSounds;
	public List<GameObject> CarnagePrefabs;

	public AudioClip SwimSound;

	private enum SoundTypePriority {
		NONE, SWIM, JUMP, DISMEMBER, DECAPITATE
	}
	/// <summary>
	/// Priority of the last clip started by Scream; it only matters while that clip is still
	/// playing.
	/// </summary>
	private SoundTypePriority LastScreamPriority;

	public Player() {
		Instance = this;
	}

	/// <summary>
	/// Starts a random clip when nothing is playing, when the looping swim clip is playing, or when
	/// the new priority beats the last one. So a splash (SWIM) never cuts off a jump scream, but a
	/// dismemberment (DISMEMBER) does. A null or empty list does nothing.
	/// </summary>
	private void Scream(List<AudioClip> soundOptions, SoundTypePriority priority) {
		if (Audio != null && soundOptions != null && soundOptions.Count > 0) {
			if (!Audio.isPlaying || Audio.clip == SwimSound || LastScreamPriority < priority) {
				Audio.clip = soundOptions[UnityEngine.Random.Range(0, soundOptions.Count)];
				Audio.loop = false;
				Audio.Play();
				LastScreamPriority = priority;
			}
		}
	}

	[System.NonSerialized]
	public bool TouchesWater;
	[System.NonSerialized]
	public bool TouchesAir;
	private Rigidbody2D rigidbody2d;

	private Game.StateChangeHandler StateChangeHandler;

	private GameObject SpeedBurstSprite;
	public float SpeedBurstUntil;

	public GameObject SpeedBurstParticle;
	public float SpeedBurstParticleSpawnRate;
	public float SpeedBurstParticleSpawnAreaRadius;
	private float LastSpeedBurstParticleSpawnTime;

	public float BoostedSpeedMultiplier = 1f;
	public float BoostInterval = 0.5f;

	public float SwimDepth = 0f;

	[System.NonSerialized]
	public int IsJumping;
	private GameObject Splash;

	Accelerator accelerator;

	[System.NonSerialized]
	public CauseOfDeath CurrentCauseOfDeath;

	private float? LastBombHitAt;

	private float LastBoostTime;

	/// <summary>
	/// Needs the Game and Boat instances to exist already, and needs the five named limb objects to
	/// carry a Rigidbody2D; the boat offset taken here places the player in later levels.
	/// </summary>
	void Awake() {
		Player.Instance = this;
		Limbs = new List<GameObject>();
		AttachedLimbs = new List<GameObject>();
		InitialLimbMass = new Dictionary<string, float>();

		Splash = Resources.Load<GameObject>("loiskahdus");

		// The handler is kept so OnDestroy can unsubscribe the same delegate.
		Game.Instance.StateChangeEvent += StateChangeHandler = OnStateChange;
		Limbs.Add(GameObject.Find("head"));
		Limbs.Add(GameObject.Find("leftleg"));
		Limbs.Add(GameObject.Find("rightleg"));
		Limbs.Add(GameObject.Find("leftarm"));
		Limbs.Add(GameObject.Find("rightarm"));
		foreach (GameObject limb in Limbs) {
			InitialLimbMass[limb.name] = limb.GetComponent<Rigidbody2D>().mass;
		}

		Audio = GetComponent<AudioSource>();

		rigidbody2d = GetComponent<Rigidbody2D>();
		foreach (Transform child in transform) {
			if (child.name == "SpeedGlow") {
				SpeedBurstSprite = child.gameObject;
			}
		}
		accelerator = GetComponent<Accelerator>();
		InitialDistanceFromShip = Boat.Instance.transform.position - transform.position;
	}

	void OnDestroy() {
		Game.Instance.StateChangeEvent -= StateChangeHandler;
	}

	public void OnStateChange(Game.State prevState, Game.State newState) {
		if (newState == Game.State.Playing) {
			GetComponent<Rigidbody2D>().velocity = new Vector3(0, 0, 0);
			// A fresh copy, so Dismember's removals never change Limbs.
			AttachedLimbs = Limbs.GetRange(0, Limbs.Count);
			foreach (GameObject limb in Limbs) {
				limb.GetComponent<SpriteRenderer>().enabled = true;
			}
			if (Game.Instance.CurrentLevel > 1) {
				// From level 2 on, the player keeps the offset from the boat that it had at Awake.
				transform.position = Boat.Instance.transform.position - InitialDistanceFromShip;
			}
			// Making the previous flags equal the current ones stops FixedUpdate from seeing a
			// change and splashing on its first step.
			TouchesWater = TouchedWater = false;
			TouchesAir = TouchedAir = true;
			IsJumping = 3;
			// Re-arms the death pose for the next end of level.
			DeathTime = null;
			CurrentCauseOfDeath = CauseOfDeath.None;
		}
		// The new state shares a bit with TimeOut or Success; Score's operator < ranks by level
		// first, then money.
		if ((newState & (Game.State.TimeOut | Game.State.Success)) != 0 && Score.HighScore < Score.Current) {
			Score.HighScore = Score.Current;
		}
		foreach (Collider2D limb in GetComponentsInChildren<Collider2D>()) {
			// All child colliders go off on Failure so the body stops hitting anything, and back
			// on for any other state, but for severed limbs, which stay off until Playing.
			limb.enabled = newState != Game.State.Failure && (AttachedLimbs.Contains(limb.gameObject) || !Limbs.Contains(limb.gameObject));
		}
	}

	private bool TouchedWater, TouchedAir;

	void FixedUpdate() {
		// The propulsion component runs only in water during play; everything below runs only
		// during Playing and TimeOut.
		accelerator.enabled = Game.Instance.StateIs(Game.State.Playing) && TouchesWater;
		if (!Game.Instance.StateIs(Game.State.Playing) && !Game.Instance.StateIs(Game.State.TimeOut)) {
			return;
		}

		// Any change in either touch flag since the last step plays a splash sound and spawns the
		// splash effect at the player's x, keeping the prefab's own height and depth. Entering
		// water also resets the jump counter.
		if (TouchedWater != TouchesWater || TouchedAir != TouchesAir) {
			Scream(SplashSounds, SoundTypePriority.SWIM);
			if (TouchesWater) {
				IsJumping = 0;
			}
			var splash = Instantiate(Splash);
			splash.transform.position = new Vector3(transform.position.x, splash.transform.position.y, splash.transform.position.z);
		}
		
		// Input while fully under water pushes along y by DiveForce every step, which is upward
		// with the default of 500.
		if (Controls.InputState && TouchesWater && !TouchesAir) {
			rigidbody2d.AddForce(new Vector2(0, DiveForce));
		}
		// Holds the body at MaxDepth and removes only its downward speed, so it can still rise
		// from the floor.
		if (transform.position.y < MaxDepth) {
			transform.position = new Vector2(transform.position.x, MaxDepth);
			if (rigidbody2d.velocity.y < 0) {
				rigidbody2d.velocity = new Vector2(rigidbody2d.velocity.x, 0f);
			}
		}

		var blade = GameObject.Find("Blade");
		if (transform.position.x > blade.transform.position.x) {
			transform.position = new Vector3(blade.transform.position.x, transform.position.y, transform.position.z);
		}

		// During a burst, horizontal speed is reset to BoostedSpeedMultiplier times the level
		// speed at most once per BoostInterval; with 0.5 s intervals, a 2 s burst gives about four
		// resets.
		if (SpeedBurstUntil > Time.fixedTime && LastBoostTime + BoostInterval < Time.fixedTime) {
			LastBoostTime = Time.fixedTime;
			rigidbody2d.velocity = new Vector2(BoostedSpeedMultiplier * accelerator.CurrentLevelSpeed, rigidbody2d.velocity.y);
		}

		// Stored last, so the next step compares against this step's flags.
		TouchedWater = TouchesWater;
		TouchedAir = TouchesAir;
	}

	void Update() {
		// With no attached limbs left during Playing or TimeOut, the level ends as a success.
		if (AttachedLimbs.Count == 0) {
			if (Game.Instance.StateIs(Game.State.Playing) ||
				Game.Instance.StateIs(Game.State.TimeOut)) {
				Game.Instance.CurrentState = Game.State.Success;
			}
		}
		if (Game.Instance.StateIs(Game.State.EndOfLevel)) {
			SpeedBurstUntil = 0f;
			// DeathTime doubles as a latch: the death animation is set up once per end of level.
			if (DeathTime == null) {
				// Entangled deaths set the animator's entangled pose; every other death turns the
				// animator off.
				if (CurrentCauseOfDeath == CauseOfDeath.Entangle) {
					GetComponent<Animator>().SetBool("Entangled", true);
				} else {
					GetComponent<Animator>().enabled = false;
				}
				DeathTime = Time.timeSinceLevelLoad;
			}
		} else if (Game.Instance.StateIs(Game.State.Playing)) {
			// A jump needs a fresh press, or held input right after landing (IsJumping 0), and
			// allows at most two jumps before touching down; the second jump also sets a spin.
			if (Controls.InputState && IsJumping < 2) {
				if (Controls.InputState != Controls.PrevInputState || IsJumping == 0) {
					if (TouchesAir && IsJumping < 2) {
						IsJumping += 1;
						Scream(JumpSounds, SoundTypePriority.JUMP);
						if (IsJumping == 2) {
							GetComponent<Rigidbody2D>().angularVelocity = -1000f;
						}
						var v = GetComponent<Rigidbody2D>().velocity;
						// Keeps forward speed at least JumpVelocity.x and sets upward speed to
						// JumpVelocity.y.
						GetComponent<Rigidbody2D>().velocity = new Vector3(Mathf.Max(v.x, JumpVelocity.x), JumpVelocity.y, v.y);
					}
				}
			}
			GetComponent<Animator>().enabled = TouchesWater;
		}
		// Both flags true means the body is at the surface. There the looping swim clip starts
		// when nothing else plays, and leaving the surface stops only that clip, never a scream.
		if (TouchesWater && TouchesAir) {
			if (!Audio.isPlaying) {
				Audio.clip = SwimSound;
				Audio.loop = true;
				Audio.Play();
			}
		} else {
			if (Audio.clip == SwimSound && Audio.isPlaying) {
				Audio.Stop();
			}
		}

		Animator anim = GetComponent<Animator>();
		if (anim.isActiveAndEnabled) {
			anim.SetBool("Diving", TouchesWater && !TouchesAir);
			anim.SetInteger("Jumping", IsJumping);
		}

		if (SpeedBurstUntil > Time.fixedTime) {
			SpeedBurstSprite.SetActive(true);
			// Particles come at most SpeedBurstParticleSpawnRate per second, so a rate of 4 spaces
			// them 0.25 s apart; a rate of 0 or less spawns none.
			if (SpeedBurstParticleSpawnRate > 0f && LastSpeedBurstParticleSpawnTime + 1f / SpeedBurstParticleSpawnRate < Time.fixedTime) {
				LastSpeedBurstParticleSpawnTime = Time.fixedTime;
				GameObject particle = GameObject.Instantiate(SpeedBurstParticle);
				float radius = Random.Range(0f, SpeedBurstParticleSpawnAreaRadius);
				// Random point in a disc of the given radius around the swimmer.
				float angle = Random.Range(0f, 2 * Mathf.PI);
				particle.transform.position = transform.position + new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, particle.transform.position.z);
			}
		} else {
			SpeedBurstSprite.SetActive(false);
		}
	}

	/// <summary>
	/// Flings a body with random whole-number speeds: x from -50 to 49, y from 0 to 49, and spin
	/// from -3000 to 2999.
	/// </summary>
	private void ThrowObject(Rigidbody2D body) {
		body.velocity = new Vector2(Random.Range(-50, 50), Random.Range(0, 50));
		body.angularVelocity = Random.Range(-3000, 3000);
	}

	/// <summary>
	/// Spawns a free copy of the limb at the same world pose, dynamic, with mass 1 and its joint
	/// off, then hides and disables the original, which stays on the body. Removing the last
	/// attached limb plays the decapitation sound instead of the dismember sound.
	/// </summary>
	public void Dismember(GameObject limb) {
		var newLimb = GameObject.Instantiate(limb);
		newLimb.GetComponent<Rigidbody2D>().isKinematic = false;
		ThrowObject(newLimb.GetComponent<Rigidbody2D>());
		newLimb.transform.SetParent(null);
		newLimb.transform.position = limb.transform.position;
		newLimb.transform.rotation = limb.transform.rotation;
		// The copy has no parent, so its local scale takes the original's world scale.
		newLimb.transform.localScale = limb.transform.lossyScale;
		newLimb.GetComponent<Rigidbody2D>().mass = 1;
		newLimb.GetComponent<Joint2D>().enabled = false;
		newLimb.GetComponent<Limb>().IsDetached = true;
		limb.GetComponent<SpriteRenderer>().enabled = false;
		limb.GetComponent<Collider2D>().enabled = false;
		AttachedLimbs.Remove(limb);
		if (AttachedLimbs.Count == 0) {
			Scream(DecapitationSounds, SoundTypePriority.DECAPITATE);
		} else {
			Scream(DismembermentSounds, SoundTypePriority.DISMEMBER);
		}
	}

	public void DismemberRandom() {
		// Needs at least two attached limbs and picks from index 1 up, so it never cuts
		// AttachedLimbs[0]. A carnage effect spawns at its prefab's own position.
		if (AttachedLimbs.Count > 1) {
			int limb = Random.Range(1, AttachedLimbs.Count);
			Dismember(AttachedLimbs[limb]);
			if (CarnagePrefabs.Count > 0) {
				Instantiate(CarnagePrefabs[Random.Range(0, CarnagePrefabs.Count)]);
			}
		}
	}

	public void OnLimbCollisionEnter2D(Collision2D collision) {
		// Touching anything that isn't a limb counts as landing, except in the level-start state
		// 3.
		if (collision.gameObject.GetComponent<Limb>() == null && IsJumping < 3) {
			IsJumping = 0;
		}
		var obstacle = collision.gameObject.GetComponent<Obstacle>();
		if (obstacle != null) {
			PerfectCrush = false;
			obstacle.HitPlayer(this);
			// During a burst, the obstacle is knocked vertically away from the player at the
			// boosted speed. With multiplier 2 and level speed 10, an obstacle below gets -20 and
			// one above gets +20.
			if (SpeedBurstUntil > Time.fixedTime) {
				var obstacleBody = obstacle.GetComponent<Rigidbody2D>();
				if (obstacleBody != null) {
					obstacleBody.velocity = new Vector2(obstacleBody.velocity.x, BoostedSpeedMultiplier * accelerator.CurrentLevelSpeed * (obstacle.transform.position.y < transform.position.y ? -1 : 1));
				}
			}
		}
	}

	public void OnLimbCollisionExit2D(Collision2D collision) {
		var obstacle = collision.gameObject.GetComponent<Obstacle>();
		if (obstacle != null) {
			obstacle.DisengagePlayer(this);
		}
	}

	public void OnLimbTriggerEnter2D(Collider2D collider) {
		var obstacle = collider.gameObject.GetComponent<Obstacle>();
		if (obstacle != null) {
			obstacle.HitPlayer(this);
		} else {
			// The Blade strips every limb: random cuts down to one, then AttachedLimbs[0] last so
			// the decapitation sound plays, and the body itself is flung.
			if (collider.gameObject.name == "Blade") {
				Camera.main.GetComponent<MainCamera>().ShakeCam();
				while (AttachedLimbs.Count > 1) {
					DismemberRandom();
				}
				if (AttachedLimbs.Count > 0) {
					Dismember(AttachedLimbs[0]);
					ThrowObject(rigidbody2d);
				}
			}
		}
	}
}
