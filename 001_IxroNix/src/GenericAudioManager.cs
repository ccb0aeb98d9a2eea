/*
 * A singleton that builds a set of audio channels during Init and routes mute, play and stop calls
 * to them. Subclasses supply two arrays paired by index: the channel types to create and the
 * number of sources each one gets. Each channel is stored under the type it reports from
 * GetChannelType, and the play methods look it up by typeof(K), so a piece only reaches a channel
 * whose reported type matches the piece's static type. PlayStoppable pairs the id returned by the
 * channel with that type and this manager, so the returned handle can later call Stop(type, id).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GenericAudioManager<T> : SingletonBehaviour<T> where T : GenericAudioManager<T>
{
    /// <summary>
    /// Created in Init, so every other member relies on Awake having run Init first. Add throws if
    /// two channels report the same type.
    /// </summary>
    Dictionary<Type, IAudioChannel> channels;

    /// <summary>
    /// Must return channel types that implement IAudioChannel and have a public parameterless
    /// constructor, as Activator creates them.
    /// </summary>
    protected virtual Type[] GetChannels() { return null; }
    /// <summary>
    /// Index i gives the source count for the channel type at index i, so this array must be at
    /// least as long as the one from GetChannels.
    /// </summary>
    protected virtual int[] GetChannelSourceCounts() { return null; }

    protected override void Init()
    {
        channels = new Dictionary<Type, IAudioChannel>();
        var listeners = FindObjectsOfType<UnityEngine.AudioListener>();
        // An AudioListener is added here only when none exists in the scene.
        if (listeners.Length == 0) gameObject.AddComponent<UnityEngine.AudioListener>();
        // Creates or finds the AudioDataManager before the loop asks it for mixer groups.
        AudioDataManager.AssertInstance();

        var channelTypes = GetChannels();
        var channelCounts = GetChannelSourceCounts();
        if (channelTypes != null && channelCounts != null)
        {
            var parent = transform;
            for (var i = 0; i < channelTypes.Length; i++)
            {
                var channel = Activator.CreateInstance(channelTypes[i]) as IAudioChannel;
                var group = AudioDataManager.Instance.GetMixerGroup(channel.GetChannelTypeName());
                // Each channel gets its source count, its mixer group (looked up by type name) and
                // this transform as parent, and starts preloading before it is registered.
                channel.Init(channelCounts[i], group, parent);
                channel.StartPreload();
                channels.Add(channel.GetChannelType(), channel);
            }
        }
        else
        {
            UnityEngine.Debug.LogError("Can't initialize AudioChannels. Make sure GetChannels() and GetChannelSourceCounts() are overriden in child class. GetChannels need to supply an array of AudioChannel<>, with the generic parameter being the enum it should use.");
        }
    }

    public void SetMix(string mix, float overTime = 1.0f)
    {
        // Names with no snapshot are ignored; otherwise the mix fades to the snapshot over
        // overTime seconds.
        var snapshot = AudioDataManager.Instance.GetSnapshot(mix);
        if (snapshot != null) snapshot.TransitionTo(overTime);
    }

    //Mute
    public void SetMute(Type channel, bool state)
    {
        // Unknown channel types are silently ignored, as in Mute, UnMute and Stop.
        if (channels.ContainsKey(channel) == false) return;
        if (state) channels[channel].Mute();
        else channels[channel].UnMute();
    }
    public void SetMuteAll(bool state)
    {
        if (state) MuteAll();
        else UnMuteAll();
    }
    public void Mute(Type channel)
    {
        if (channels.ContainsKey(channel) == false) return;
        channels[channel].Mute();
    }
    public void MuteAll()
    {
        foreach (var channel in channels) channel.Value.Mute();
    }
    public void UnMute(Type channel)
    {
        if (channels.ContainsKey(channel) == false) return;
        channels[channel].UnMute();
    }
    public void UnMuteAll()
    {
        foreach (var channel in channels) channel.Value.UnMute();
    }

    //Play
    public void PlayPiece<K>(K piece, bool shouldLoop = false)
    {
        // The key is the compile-time type of piece, so passing an enum value of type X plays on
        // the channel registered for X.
        if (channels.ContainsKey(typeof(K)) == false)
        {
            Debug.Log("### Error: Channel does not contain key.");
            return;
        }
        channels[typeof(K)].Play(piece, shouldLoop);
    }

    public void PlayPieceDelay<K>(K piece, float delay, bool shouldLoop = false)
    {
        if (channels.ContainsKey(typeof(K)) == false)
        {
            Debug.Log("### Error: Channel does not contain key.");
            return;
        }
        // The channel is looked up again when the delay ends. A coroutine stops if this behaviour
        // is destroyed or its object is deactivated, so a pending sound may never play.
        StartCoroutine(PlayDelayed(piece, delay, shouldLoop));
    }

    IEnumerator PlayDelayed<K>(K piece, float delay, bool shouldLoop = false)
    {
        yield return new WaitForSeconds(delay);
        channels[typeof(K)].Play(piece, shouldLoop);
    }

    public void PlayPiece<K>(K piece, float pitchVariation)
    {
        // Unlike the looping overload, an unknown channel is skipped here without a log.
        if (channels.ContainsKey(typeof(K)) == false) return;
        channels[typeof(K)].Play(piece, pitchVariation);
    }
    public IPlayingAudio PlayStoppable<K>(K piece, bool shouldLoop = false)
    {
        // Returns null for an unknown channel, so callers must check the handle before calling
        // Stop.
        if (channels.ContainsKey(typeof(K)) == false) return null;
        var instance = new PlayingAudio<T>();
        instance.Init(typeof(K), channels[typeof(K)].Play(piece, shouldLoop), this as T);
        return instance;
    }
    public IPlayingAudio PlayStoppable<K>(K piece, float pitchVariation)
    {
        if (channels.ContainsKey(typeof(K)) == false) return null;
        var instance = new PlayingAudio<T>();
        instance.Init(typeof(K), channels[typeof(K)].Play(piece, pitchVariation), this as T);
        return instance;
    }

    //Stop
    public void StopAllSounds()
    {
        foreach (var channel in channels) channel.Value.StopAll();
    }
    public void Stop(Type channel, int id)
    {
        if (channels.ContainsKey(channel) == false) return;
        channels[channel].Stop(id);
    }

    public interface IPlayingAudio
    {
        void Stop();
    }
    /// <summary>
    /// A handle for one playing sound that holds the channel type, the id from the channel's Play
    /// call and the manager that owns it.
    /// </summary>
    public class PlayingAudio<J> : IPlayingAudio where J : GenericAudioManager<T>
    {
        Type channel;
        int id;
        J manager;

        public PlayingAudio()
        {

        }
        public void Init(Type channel, int id, J manager)
        {
            this.channel = channel;
            this.id = id;
            this.manager = manager;
        }
        public void Stop()
        {
            // Forwards to the manager, which ignores the call if the channel type is no longer
            // registered.
            manager.Stop(channel, id);
        }
    }
}
