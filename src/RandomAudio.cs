/*
 * Picks one random clip for the AudioSource at wake without playing it; an empty list leaves the
 * clip unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomAudio : MonoBehaviour {

	public List<AudioClip> Clips;
	
	void Awake () {
		var audio = GetComponent<AudioSource>();
		if (audio != null && Clips.Count > 0) {
			audio.clip = Clips[UnityEngine.Random.Range(0, Clips.Count)];
		}
	}
}
