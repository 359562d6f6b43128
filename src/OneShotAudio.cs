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
			Contexts[context] = new GameObject("One Shot Audio");
		}
		// A context keeps one source, so a new sound cuts the one before it in that context.
		var src = Contexts[context].GetComponent<AudioSource>();
		if (src == null)
			src = Contexts[context].AddComponent<AudioSource>();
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
