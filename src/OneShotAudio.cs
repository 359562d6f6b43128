using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays clips grouped per context; a non-empty context reuses one host object while an empty one
/// gets a host destroyed after the clip.
/// </summary>
public class OneShotAudio {
	static Dictionary<string, GameObject> Contexts = new Dictionary<string, GameObject>();
	public static void Play(AudioClip clip, string context)
	{
		if (!Contexts.ContainsKey(context))
		{
			Contexts[context] = GameObject.Instantiate(new GameObject("One Shot Audio"));
		}
		// Each call adds another source, so sounds within a context layer over each other.
		var src = Contexts[context].AddComponent<AudioSource>();
		src.Stop();
		src.spatialBlend = 0;
		src.clip = clip;
		src.Play();
		if (context == string.Empty)
		{
			GameObject.Destroy(Contexts[context], clip.length);
			Contexts.Remove(context);
		}
	}
}
