/*
 * Keeps a shared registry of audio assets from Resources: a JSON list of clip paths grouped by
 * channel, plus the mixer groups and snapshots stored under "AudioMixer", each indexed by asset
 * name. Clips load lazily, either at once through GetClips or over several frames through
 * LoadFileAsync. Both paths fill the same clipFiles cache, keyed by channel and then by enum name,
 * so a clip loaded by one path is found by the other. Init must run before any lookup, because it
 * creates the dictionaries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;

public class AudioDataManager : SingletonBehaviour<AudioDataManager>
{
	private const string JSON_ENUM_NAME = "EnumName";
	private const string JSON_PATH = "Path";

	private const string AUDIOLIST_PATH = "AudioList";
	private const string AUDIOMIXER_PATH = "AudioMixer";

	/// <summary>
	/// Maps channel name to enum name to the JSON Path value, which is either one path string or an
	/// array of path strings with one clip per element.
	/// </summary>
	private Dictionary<string, Dictionary<string, JSONObject>> clipPaths;
	/// <summary>
	/// An entry is added only once at least one clip has loaded.
	/// </summary>
	private Dictionary<string, Dictionary<string, List<AudioClip>>> clipFiles;
	private Dictionary<string, AudioMixerGroup> audioMixerGroups;
	private Dictionary<string, AudioMixerSnapshot> audioMixerSnapshots;

	public AudioDataManager()
	{
	}

	protected override void Init ()
	{
		clipPaths = new Dictionary<string, Dictionary<string, JSONObject>>();
		clipFiles = new Dictionary<string, Dictionary<string, List<AudioClip>>>();
		LoadJSON();
		LoadMixerGroups();
		LoadSnapshots();
	}
	
	private void LoadJSON()
	{
		string jsonString = (Resources.Load(AUDIOLIST_PATH) as TextAsset).text;
		JSONObject list = new JSONObject(jsonString);
		// Each top-level key is a channel name, and its value is an array of objects that carry
		// EnumName and Path fields.
		for (int i = 0; i < list.Count; i++)
			ParseData(list.keys[i], list[i]);
	}

	private void ParseData(string root, JSONObject data)
	{
		// Dictionary.Add throws on a repeated channel key or on a repeated EnumName within the
		// same channel.
		clipPaths.Add(root, new Dictionary<string, JSONObject>());
		for (int i = 0; i < data.Count; i++)
			clipPaths[root].Add(data[i][JSON_ENUM_NAME].stringValue, data[i][JSON_PATH]);
	}

	private void LoadMixerGroups()
	{
		AudioMixerGroup[] tmpMixerGroups = Resources.LoadAll<AudioMixerGroup>(AUDIOMIXER_PATH);
		if (tmpMixerGroups == null)
			return;
		
		audioMixerGroups = new Dictionary<string, AudioMixerGroup>();
		for (int i = 0; i < tmpMixerGroups.Length; i++)
			audioMixerGroups.Add(tmpMixerGroups[i].name, tmpMixerGroups[i]);
	}

	private void LoadSnapshots()
	{
		AudioMixerSnapshot[] tmpSnapshots = Resources.LoadAll<AudioMixerSnapshot>(AUDIOMIXER_PATH);
		if (tmpSnapshots == null)
			return;

		audioMixerSnapshots = new Dictionary<string, AudioMixerSnapshot>();
		for (int i = 0; i < tmpSnapshots.Length; i++)
			audioMixerSnapshots.Add(tmpSnapshots[i].name, tmpSnapshots[i]);
	}

	/// <summary>
	/// Returns null for an unknown channel or name. Otherwise it returns the cached list, or loads
	/// every path at once and caches the result. Paths that fail to load are dropped, and when
	/// nothing loads, null is returned and nothing is cached, so the next call tries again.
	/// </summary>
	public List<AudioClip> GetClips(string channel, string name)
	{
		if (!clipPaths.ContainsKey(channel))
			return null;

		if (!clipPaths[channel].ContainsKey(name))
			return null;
		
		if (!clipFiles.ContainsKey(channel))
			clipFiles.Add(channel, new Dictionary<string, List<AudioClip>>());
		
		if (clipFiles[channel].ContainsKey(name))
			return clipFiles[channel][name];

		List<AudioClip> retList;
		if (clipPaths[channel][name].IsArray)
		{
			int count = clipPaths[channel][name].Count;
			retList = new List<AudioClip>(clipPaths[channel][name].Count);
			for (int i = 0; i < count; i++)
			{
				AudioClip tmpClip = Resources.Load<AudioClip>(clipPaths[channel][name][i].stringValue);
				if (tmpClip != null)
				{
					retList.Add(tmpClip);
				}
			}
		}
		else
		{
			AudioClip clip = Resources.Load<AudioClip>(clipPaths[channel][name].stringValue);
			retList = new List<AudioClip>(1);
			if (clip != null)
			{
				retList.Add(clip);
			}
		}

		if(retList != null && retList.Count > 0)
		{
			clipFiles[channel].Add (name, retList);
			return retList;
		}

		return null;
	}

	public AudioMixerGroup GetMixerGroup(string channel)
	{
		if (!audioMixerGroups.ContainsKey(channel))
			return null;

		return audioMixerGroups[channel];
	}

	public AudioMixerSnapshot GetSnapshot(string snapshot)
	{
		if (!audioMixerSnapshots.ContainsKey(snapshot))
			return null;

		return audioMixerSnapshots[snapshot];
	}

	/// <summary>
	/// The coroutine runs on this MonoBehaviour, and the caller gets no handle or result back.
	/// </summary>
	public void LoadFileAsync(string channel, string name)
	{
		StartCoroutine(DoLoadFileAsync(channel, name));
	}

	private IEnumerator DoLoadFileAsync(string channel, string name)
	{
		if(!clipPaths.ContainsKey(channel))
			yield break;
		if(!clipPaths[channel].ContainsKey(name))
			yield break;
		// An empty single path, or a null entry, ends the load with a warning, except for the name
		// "NONE", which is expected to have no path.
		if(!clipPaths[channel][name].IsArray)
		{
			if(string.IsNullOrEmpty(clipPaths[channel][name].stringValue))
			{
				if(name != "NONE")
					Debug.LogWarning("Path not specified for " + channel + " with name " + name + "!");
				yield break;
			}
		}
		else if(clipPaths[channel][name].IsNull)
		{
			if(name != "NONE")
				Debug.LogWarning("Path not specified for " + channel + " with name " + name + "!");
			yield break;
		}

		if(!clipFiles.ContainsKey(channel))
			clipFiles.Add(channel, new Dictionary<string, List<AudioClip>>());
		
		// We already loaded this file..
		if(clipFiles[channel].ContainsKey(name))
			yield break;

		if(!clipPaths[channel][name].IsArray)
		{
			// The cache is checked again after the await, because GetClips or another coroutine
			// may have filled this entry while the load was running.
			ResourceRequest asyncOp = Resources.LoadAsync<AudioClip>(clipPaths[channel][name].stringValue);
			yield return asyncOp;
			AudioClip clip = asyncOp.asset as AudioClip;
			
			// We already loaded this file, resource returned 2 times
			if(clipFiles[channel].ContainsKey(name))
				yield break;
			
			if(clip != null)
			{
				List<AudioClip> clips = new List<AudioClip>();
				clips.Add(clip);
				clipFiles[channel].Add(name, clips);
			}
			else
			{
				Debug.LogWarning("Cannot load audio in channel " + channel + " with name " + name + "!");
			}
		}
		else
		{
			int arrayLength = clipPaths[channel][name].Count;
			List<ResourceRequest> asyncOps = new List<ResourceRequest>(arrayLength);
			for (int i = 0; i < arrayLength; i++)
			{
				asyncOps.Add(Resources.LoadAsync<AudioClip>(clipPaths[channel][name][i].stringValue));
			}
			
			// Each request is polled once per frame until all are done. The loop walks backwards
			// so that RemoveAt does not shift the entries it has not yet visited.
			while(asyncOps.Count > 0)
			{
				for (int i = asyncOps.Count-1; i >= 0; i--)
				{
					if(asyncOps[i].isDone)
					{
						AudioClip clip = asyncOps[i].asset as AudioClip;
						asyncOps.RemoveAt(i);
						
						if(clip != null)
						{
							// The list is created when the first clip arrives. If GetClips already
							// cached this name, new clips are appended to that list, and the
							// Contains check skips any clip it already holds.
							if(!clipFiles[channel].ContainsKey(name))
								clipFiles[channel].Add(name, new List<AudioClip>(arrayLength));
							else if(clipFiles[channel][name].Contains(clip))
								continue;
							clipFiles[channel][name].Add(clip);
						}
						else
						{
							Debug.LogWarning("Cannot load audio in channel " + channel + " with name " + name + "!");
						}
					}
				}
				
				yield return null;
			}
		}
	}
}
