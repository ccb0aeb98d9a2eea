/*
 * Declares the sound keys for each audio channel and the layout of those channels for the shared
 * audio manager base. The channel types and their source counts are two parallel arrays matched by
 * position. SetMix turns a Mix value into its name and hands that name to the string-based mix
 * call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using IxroNix;

public class AudioManager : GenericAudioManager <AudioManager> {

    public enum Music {
        NONE,
        BG_Home,
        BG_Crowd,
        BG_Arena
    }

    public enum Effect {
        NONE,
        Wham_Cheer,
        ShortCheer,
        BULL_GRUNT,
        Release_Cheer,
        RIDER_HIT_GROUND,
        RIDER_GRUNT,
        RIDER_CHEER,
        GateRattle,
        BULL_STEP,
        BULL_ROAR,
        TimeTick,
        TimeSiren,
        CoinReward,
        CROWD_DISAPPOINTED,
        CROWD_NEAR_MISS,
        BULL_ANGRY,
        CROWD_CHEER_LONG,
        CROWD_CHEER
    }

    public enum VO {
        NONE,
        GetReadyCountdown,
        OhNoe,
        SpecialMove
    }

    public enum Gate {
        None,
        ReleaseCheerLoud
    }

    public enum UI {
        NONE,
        GenericButton,
        SPIN_TAP,
        WindowOpenWinch,
        CrowdNegative,
        BullGrunt,
        CardFlap,
        CardFlip,
        OpenPack,
        RideBalanceAttack,
        RideBalanceCounter,
        FailBoom,
        AffirmSuccess,
        BalanceSuccess,
        SpecialMoveUnderway,
        SpecialTimingSuccess,
        SpecialTimingFail,
        RewardItemAppear,
        RewardItemClick,
        BoosterPackOpen,
        CardSell,
        HiScoreRankBad,
        HiScoreRankTop,
        HiScoreRankMid,
        BoosterPackTear,
        HiScoreCount,
        SelectRidersInventory,
        HiScoreResult,
        BullRaging,
        PowerUpHeal,
        PowerUpBullRageDown,
        PowerUpBullRageUp,
        HiScoreCrankArcade,
        GameOver,
        InitializationChant
    }

    /// <summary>
    /// Each member's name is the string passed on by SetMix, so renaming a member changes which mix
    /// is asked for.
    /// </summary>
    public enum Mix {
        UNDEFINED,
        MUTE,
        MAIN_MENU,
        GAMEPLAY_INTRO,
        GAMEPLAY_RIDING,
        GAMEPLAY_SIGNATUREMOVE
    }

    /// <summary>
    /// Filled lazily by SetMix, one entry per Mix value actually used, so each name is built only
    /// once.
    /// </summary>
    Dictionary <Mix, string> mixStrings = new Dictionary<Mix, string> (4);

	/// <summary>
	/// Order matters: entry N here is paired with entry N of GetChannelSourceCounts, giving UI 10
	/// sources, Effect 24, Music 2, VO 2 and Gate 24; reordering one array without the other
	/// mismatches them.
	/// </summary>
	protected override Type[] GetChannels () {
        return new Type[] { 
            typeof(AudioChannel <UI>),
            typeof(AudioChannel<Effect>), 
            typeof(AudioChannel<Music>), 
            typeof(AudioChannel<VO>),
            typeof(AudioChannel<Gate>)
        };
    }

    protected override int[] GetChannelSourceCounts () {
        return new int[] { 10, 24, 2, 2, 24 };
    }

    /// <summary>
    /// For example, Mix.GAMEPLAY_RIDING becomes "GAMEPLAY_RIDING" on first use, is cached, and is
    /// then passed with the fade time to the SetMix overload that takes a string.
    /// </summary>
    public void SetMix (Mix mix, float overTime = 1f) {
        if (!mixStrings.ContainsKey (mix))
            mixStrings.Add (mix, mix.ToString ());
        SetMix (mixStrings[mix], overTime);
    }
}
