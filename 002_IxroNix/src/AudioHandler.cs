/*
 * Starts and stops three stoppable UI sounds through the AudioManager singleton: ride balance
 * attack, ride balance counter and special move underway. Each sound has a stored play handle and
 * a flag in IsPlayingUIDictionary. A play request starts the sound only while its flag is false,
 * then sets the flag. A stop request stops the handle and clears the flag. The special move sound
 * can also be started after a delay by a coroutine.
 */
using System.Collections.Generic;
using UnityEngine;
public class AudioHandler : SingletonBehaviour<AudioHandler>
{
    public bool ShouldPlayNewBoosterSound;

    /// <summary>
    /// Maps each handled sound to whether it was started here and not yet stopped. Only the keys
    /// added in Init exist, and the indexers below throw for any other key.
    /// </summary>
    private Dictionary<AudioManager.UI, bool> IsPlayingUIDictionary = new Dictionary<AudioManager.UI, bool>();

    private GenericAudioManager<AudioManager>.IPlayingAudio playSessionReferenceAttack;
    private GenericAudioManager<AudioManager>.IPlayingAudio playSessionReferenceCounter;
    private GenericAudioManager<AudioManager>.IPlayingAudio playSessionReferenceSpecialMoveUnderway;
    private GenericAudioManager<AudioManager>.IPlayingAudio hiScoreCrankNeutral;

    public bool startedInitSoundOnce;
    AudioSource initializationSound;

    /// <summary>
    /// The keys must be present before any Play method runs, because the indexers read them without
    /// checking.
    /// </summary>
    protected override void Init()
    {
        IsPlayingUIDictionary.Add(AudioManager.UI.RideBalanceAttack, false);
        IsPlayingUIDictionary.Add(AudioManager.UI.RideBalanceCounter, false);
        IsPlayingUIDictionary.Add(AudioManager.UI.SpecialMoveUnderway, false);

        base.Init();
    }

    void Update()
    {
    }

    public void PlaySoundReferenceSpecialMoveUnderway(float delay)
    {
        // The delay is in scaled seconds through WaitForSeconds. Even a delay of 0 waits for the
        // coroutine to resume, so the sound never starts within this call.
        StartCoroutine(DelaySpecialMoveSound(delay));
    }

    System.Collections.IEnumerator DelaySpecialMoveSound(float delay)
    {
        yield return new WaitForSeconds(delay);
        PlaySoundReferenceSpecialMoveUnderway(true);
    }

    public void PlaySoundReferenceSpecialMoveUnderway(bool play)
    {
        if(!play)
        {
            if (playSessionReferenceSpecialMoveUnderway != null)
            {
                playSessionReferenceSpecialMoveUnderway.Stop();
                IsPlayingUIDictionary[AudioManager.UI.SpecialMoveUnderway] = false;
            }
            return;
        }

        // The flag is cleared only by a stop request made while a handle exists, so a second play
        // request with no stop in between starts nothing.
        if(!IsPlayingUIDictionary[AudioManager.UI.SpecialMoveUnderway])
        {
            playSessionReferenceSpecialMoveUnderway = SingletonBehaviour<AudioManager>.Instance.PlayStoppable(AudioManager.UI.SpecialMoveUnderway, false);
            IsPlayingUIDictionary[AudioManager.UI.SpecialMoveUnderway] = true;
        }
    }

    public void PlaySoundReferenceAttack(bool play = true)
    {
        if(!play)
        {
            if(playSessionReferenceAttack != null)
            {
                playSessionReferenceAttack.Stop();
                IsPlayingUIDictionary[AudioManager.UI.RideBalanceAttack] = false;
            }
            return;
        }

        if(!IsPlayingUIDictionary[AudioManager.UI.RideBalanceAttack])
        {
            playSessionReferenceAttack = SingletonBehaviour<AudioManager>.Instance.PlayStoppable(AudioManager.UI.RideBalanceAttack, false);
            IsPlayingUIDictionary[AudioManager.UI.RideBalanceAttack] = true;
            
        }
    }

    public void PlaySoundReferenceCounter(bool play = true)
    {
        if(!play)
        {
            if(playSessionReferenceCounter != null)
            {
                playSessionReferenceCounter.Stop();
                IsPlayingUIDictionary[AudioManager.UI.RideBalanceCounter] = false;
            } 
            return;
        }

        if(!IsPlayingUIDictionary[AudioManager.UI.RideBalanceCounter])
        {
            playSessionReferenceCounter = SingletonBehaviour<AudioManager>.Instance.PlayStoppable(AudioManager.UI.RideBalanceCounter, false);
            IsPlayingUIDictionary[AudioManager.UI.RideBalanceCounter] = true;
        }
    }
}
