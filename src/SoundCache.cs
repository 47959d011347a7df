/*
 * Plays named clips from an editor-filled list as short-lived 2D one-shot objects, reached through
 * the Instance set in Awake.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SoundCache: MonoBehaviour
{
	public static SoundCache Instance;

	public List<SoundItem> Sounds;

	[Serializable]
	public class SoundItem
	{
		public string Name;
		public AudioClip Clip;
	}
	
	public AudioClip GetSound(string Name)
	{
		// Linear search by name; the first match wins, and an unknown name yields null so
		// PlaySound does nothing.
		var S =Sounds.Find(x=>x.Name == Name);
		AudioClip c = null;
		if (S!=null)
		{
			c = S.Clip;
		}
		return c;
	}

	public void PlaySound(string Name, float volume = 0.3f, bool randVolume = true, bool randPitch = true)
	{
		AudioClip c = GetSound(Name);
		if (c!=null)
		{
			float length = c.length;
			GameObject go = new GameObject("AudioClip#"+Name);
			AudioSource audio = go.AddComponent<AudioSource>();
			audio.clip=c;
			audio.spatialBlend=0f;
			audio.volume=volume;
			if (randVolume)
			{
				audio.volume=UnityEngine.Random.Range(0.2f,0.5f);
			}
			if (randPitch)
			{
				audio.pitch=UnityEngine.Random.Range(0.7f,1.3f);
			}
			audio.Play();
			// Lower pitch plays longer, so the lifetime is length/pitch plus 0.2 s: a 1 s clip at
			// pitch 0.8 lives 1.45 s.
			Destroy(audio.gameObject,length/audio.pitch+0.2f);
		}
	}
	void Awake()
	{
		Instance = this;
	}
}
