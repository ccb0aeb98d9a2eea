/*
 * Plays clips for one enum type T through a fixed pool of AudioSource objects that all route to
 * one mixer group. Init must run first, because it builds the pool and the caches that every other
 * method reads. Play maps an enum value to a clip through AudioDataManager, puts it on the first
 * idle source and returns a new integer ID bound to that source, which Stop uses later.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections.Generic;
using IxroNix;

public class AudioChannel<T> : IAudioChannel
{
	private string typeNameString = typeof(T).Name;
	public string GetChannelTypeName() { return typeNameString; }
	public Type GetChannelType() { return typeof(T); }

	private string enumTypeName;
	private AudioMixerGroup audioMixerGroup;
	private Transform rootTransform;

	private int numSources = 10;
	private List<AudioSource> listOfSources;

	private Dictionary<AudioSource, int> idSourceBindings;
	private Dictionary<T, List<AudioClip>> clips;
	private int idCounter;


	public AudioChannel()
	{
	}

	public void Init(int numSources, AudioMixerGroup grp, Transform root)
	{
		enumTypeName = typeof(T).Name;

		this.numSources = numSources;
		this.audioMixerGroup = grp;
		this.rootTransform = root;

		listOfSources = new List<AudioSource>(numSources);
		idSourceBindings = new Dictionary<AudioSource, int>(numSources);
		clips = new Dictionary<T, List<AudioClip>>();

		SpawnSources();
	}

	/// <summary>
	/// Each child object is named with the type name plus its index, 0 to numSources-1, and is
	/// parented under rootTransform.
	/// </summary>
	private void SpawnSources()
	{
		AudioSource src = null;
		for (int i = 0; i < numSources; i++)
		{
			src = new GameObject(enumTypeName + i).AddComponent<AudioSource>();
			src.transform.parent = rootTransform;
			src.outputAudioMixerGroup = audioMixerGroup;
			listOfSources.Add(src);
		}
	}

	/// <summary>
	/// Returns the first source in spawn order that is not playing, or null when every source is
	/// busy, so at most numSources sounds play at once.
	/// </summary>
	private AudioSource GetFreeSource(out int index)
	{
		index = -1;
		for (int i = 0; i < listOfSources.Count; i++)
		{
			if (!listOfSources[i].isPlaying)
			{
				index = i;
				return listOfSources[i];
			}
		}
		return null;
	}

	/// <summary>
	/// A list is cached only when the manager returns one, so a value with no clips is looked up
	/// again on every call.
	/// </summary>
	private AudioClip GetClip(T name)
	{
		if (clips.ContainsKey(name))
			return clips[name].GetRandomEntry();

		List<AudioClip> retList = AudioDataManager.Instance.GetClips(GetChannelTypeName(), name.ToString());
		if (retList != null)
		{
			clips.Add(name, retList);
		}
		return retList.GetRandomEntry();
	}

	/// <summary>
	/// IDs run 1, 2, 3 and so on. Rebinding a reused source drops its old ID, so a later Stop with
	/// that old ID matches nothing and leaves the new sound playing.
	/// </summary>
	private int BindNewID(AudioSource src)
	{
		if (idSourceBindings.ContainsKey(src))
			idSourceBindings.Remove(src);

		idCounter++;
		idSourceBindings.Add(src, idCounter);
		return idCounter;
	}

	public void StartPreload()
	{
		// Enum.GetValues throws unless T is an enum. The loads fill the manager's cache, which
		// GetClip later reads through GetClips.
		Array array = Enum.GetValues(typeof(T));
		for (int i = 0; i < array.Length; ++i)
		{
			AudioDataManager.Instance.LoadFileAsync(GetChannelTypeName(), array.GetValue(i).ToString());
		}
	}

	public void Mute()
	{
		for (int i = 0; i < listOfSources.Count; i++)
		{
			listOfSources[i].mute = true;
		}
	}

	public void UnMute()
	{
		for (int i = 0; i < listOfSources.Count; i++)
		{
			listOfSources[i].mute = false;
		}
	}

	public void StopAll()
	{
		for (int i = 0; i < listOfSources.Count; i++)
		{
			listOfSources[i].Stop();
		}
	}

	/// <summary>
	/// Returns -1 when no clip is found or no source is idle. The name argument must be a T, or the
	/// cast throws.
	/// </summary>
	public int Play(object name, bool loop = false)
	{

		AudioClip tmpClip = GetClip((T)name);

		if (tmpClip != null)
		{
			int tmpIndex = -1;
			AudioSource tmpSource = GetFreeSource(out tmpIndex);

			if (tmpSource != null)
			{
				tmpSource.clip = tmpClip;
				tmpSource.loop = loop;
				tmpSource.pitch = 1.0f;
				tmpSource.Play();
				return BindNewID(tmpSource);
			}
		}

		return -1;
	}

	public int Play(object name, float pitchVariation)
	{
		AudioClip tmpClip = GetClip((T)name);

		if (tmpClip != null)
		{
			int tmpIndex = -1;
			AudioSource tmpSource = GetFreeSource(out tmpIndex);

			if (tmpSource != null)
			{
				// For example, a variation of 0.2 gives a pitch between 0.8 and 1.2, and a
				// variation of 1.5 is clamped to 1, which gives a pitch between 0 and 2.
				pitchVariation = Mathf.Clamp01(pitchVariation);

				tmpSource.clip = tmpClip;
				tmpSource.loop = false;
				tmpSource.pitch = 1.0f + UnityEngine.Random.Range(-pitchVariation, pitchVariation);
				tmpSource.Play();
				return BindNewID(tmpSource);
			}
		}

		return -1;
	}

	public void Stop(int id)
	{
		// A linear search; only the source currently bound to this id is stopped.
		foreach (var kvp in idSourceBindings)
		{
			if (kvp.Value == id)
			{
				if (kvp.Key != null)
					kvp.Key.Stop();
				break;
			}
		}
	}
}
