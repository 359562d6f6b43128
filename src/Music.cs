/*
 * Drives one looping AudioSource from game state changes; Instance creates it on first use and
 * keeps it across scene loads. Entering Playing picks a random song for the current level, Failure
 * stops play and keeps the clip for Retrying, and Success plays a fanfare and schedules the next
 * level's song. Update swaps in the scheduled clip at NextClipAt and sets the volume each frame.
 * Awake preloads each song named by any level from "Audio/".
 */
using System.Collections.Generic;
using UnityEngine;

public class Music : MonoBehaviour
{
	float CrossFadeLength { get { return 1; } }
	public float VolumeDuringFanfare = 0.5f;
	Game.StateChangeHandler StateChangeHandler;

	public AudioClip SuccessFanfare;
	public AudioClip FailureFanfare;
	float FanfareEndsAt;

	float NextClipAt;
	AudioClip NextClip;
	AudioClip RetryClip;

	Dictionary<string, AudioClip> Songs;

	static AudioSource MusicSource;
	public static AudioSource Instance
	{
		get
		{
			if (MusicSource == null)
			{
				var go = new GameObject("Music");
				MusicSource = go.AddComponent<AudioSource>();
				MusicSource.loop = true;
				DontDestroyOnLoad(go);
			}
			return MusicSource;
		}
	}

	void Awake()
	{
		// The delegate is stored so that OnDestroy removes the same instance.
		Game.Instance.StateChangeEvent += StateChangeHandler = new Game.StateChangeHandler(OnStateChange);

		Songs = new Dictionary<string, AudioClip>();
		foreach (var level in LevelData.Instance.Levels)
		{
			if (level.Songs != null)
			{
				foreach (var song in level.Songs)
				{
					// A song listed by several levels is loaded only once.
					if (!Songs.ContainsKey(song))
					{
						Songs[song] = Resources.Load<AudioClip>("Audio/" + song);
					}
				}
			}
		}
	}

	void OnDestroy()
	{
		Game.Instance.StateChangeEvent -= StateChangeHandler;
	}

	float GetVolume()
	{
		float vol = 1;
		if (Game.Instance.CurrentState == Game.State.Success)
		{
			// Fades to zero at the swap time and back to full over one CrossFadeLength on either
			// side: half a second before the swap gives 0.5.
			vol = Mathf.Clamp01(Mathf.Abs(Time.fixedTime - NextClipAt) / CrossFadeLength);
		}
		if (Time.fixedTime < FanfareEndsAt)
		{
			vol *= VolumeDuringFanfare;
		}
		return vol;
	}

	void Update()
	{
		Instance.volume = GetVolume();
		// If the source was stopped, only the clip is replaced; the check below restarts it.
		if (NextClip != null && Time.fixedTime >= NextClipAt)
		{
			bool wasPlaying = Instance.isPlaying;
			Instance.clip = NextClip;
			NextClip = null;
			if (wasPlaying)
			{
				Instance.Play();
			}
		}
		// Restarts the music after Failure or on first entry, but only in Playing and while
		// Player.Instance.IsJumping is below 3.
		if (!Instance.isPlaying && Game.Instance.CurrentState == Game.State.Playing && Player.Instance.IsJumping < 3)
		{
			Instance.Play();
		}
	}

	void PickSong(LevelData.LevelInfo level, float playAt)
	{
		// Nothing is scheduled when the level or its song list is null or empty.
		if (level != null && level.Songs != null && level.Songs.Length > 0)
		{
			NextClip = Songs[level.Songs[Random.Range(0, level.Songs.Length)]];
			NextClipAt = playAt;
		}
	}

	void OnStateChange(Game.State prevState, Game.State newState)
	{
		if (newState == Game.State.Playing)
		{
			// A restored or pending clip is kept, so after Retrying the same song resumes.
			if (Instance.clip == null && NextClip == null)
			{
				PickSong(LevelData.Current, Time.fixedTime);
			}
		}
		else if (newState == Game.State.Failure)
		{
			Instance.Stop();
			// The clip is saved for Retrying and cleared, so a later Playing picks a new song
			// unless Retrying restores this one.
			RetryClip = Instance.clip;
			Instance.clip = null;
			if (FailureFanfare != null) 
			{
				OneShotAudio.Play(FailureFanfare, "fanfare");
			}
		}
		else if (newState == Game.State.Success)
		{
			if (SuccessFanfare != null) 
			{
				OneShotAudio.Play(SuccessFanfare, "fanfare");
				FanfareEndsAt = Time.fixedTime + SuccessFanfare.length;
			}
			// Schedules the swap relative to when the state was entered, half a crossfade before the
			// next level starts.
			PickSong(LevelData.Next, Time.fixedTime - Game.Instance.CurrentStateAge + Game.NextLevelDelay - CrossFadeLength / 2);
		}
		else if (newState == Game.State.Retrying)
		{
			// Swaps on the next Update; if RetryClip is null, nothing is swapped and Playing picks
			// a song.
			NextClip = RetryClip;
			NextClipAt = Time.fixedTime;
		}
	}
}
