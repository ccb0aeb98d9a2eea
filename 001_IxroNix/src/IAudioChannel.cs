using System;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// One channel of GenericAudioManager: a pool of sources for the sounds of one enum type, which
/// GetChannelType reports. Play takes a value of that enum and returns an id for Stop, or -1.
/// </summary>
public interface IAudioChannel
{
	string GetChannelTypeName();
	Type GetChannelType();
	void Init(int numSources, AudioMixerGroup grp, Transform root);
	void StartPreload();
	void Mute();
	void UnMute();
	void StopAll();
	int Play(object name, bool loop = false);
	int Play(object name, float pitchVariation);
	void Stop(int id);
}
