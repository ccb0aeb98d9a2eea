/*
 * Keeps one daily, one weekly and one monthly tournament schedule and persists them as a single
 * JSON object in IxroNix.PlayerPrefs. On Init the three are loaded, each from its own field when
 * present or created fresh, and then the daily one is asked to schedule itself.
 * SerializeScheduledEvents writes all three back in the same field layout that LoadScheduledEvents
 * reads.
 */
using System.Collections.Generic;
using IxroNix;
using UnityEngine;

//This is the event manager who is responible for schedluing event manager for different datamanagers
internal class ScheduledEventManager : SingletonBehaviour<ScheduledEventManager>
{
    
    /// <summary>
    /// One PlayerPrefs key holds all three serialized schedules.
    /// </summary>
    private const string playerPrefsKey   = "ScheduledEvents";
    
    //put shceduled events
    private ScheduledTournament DailyTournament;
    private ScheduledTournament WeeklyTournament;
    private ScheduledTournament MonthlyTournament;
    private List<ScheduledTournament> specialTournaments;

    protected override void Init()
    {
        LoadScheduledEvents();
        RefreshScheduledEvents();
    }

    /// <summary>
    /// Each tournament falls back to a new default on its own, so a save with only DailyTournament
    /// still yields weekly and monthly entries.
    /// </summary>
    private void LoadScheduledEvents()
    {
        string json = IxroNix.PlayerPrefs.GetString(playerPrefsKey);
        if (!string.IsNullOrEmpty(json))
        {
            JSONObject ScheduledEvents = new JSONObject(json);
            DailyTournament = ScheduledEvents.HasField("DailyTournament") ? new ScheduledTournament(ScheduledEvents["DailyTournament"]) : new ScheduledTournament ("DailyTournament", TournamentType.daily);
            WeeklyTournament = ScheduledEvents.HasField("WeeklyTournament") ? new ScheduledTournament(ScheduledEvents["WeeklyTournament"]) : new ScheduledTournament("WeeklyTournament", TournamentType.weekly);
            MonthlyTournament = ScheduledEvents.HasField("MonthlyTournament") ? new ScheduledTournament(ScheduledEvents["MonthlyTournament"]) : new ScheduledTournament("MonthlyTournament", TournamentType.monthly);
        }
        else
        {
            DailyTournament = new ScheduledTournament("DailyTournament", TournamentType.daily);
            WeeklyTournament = new ScheduledTournament("WeeklyTournament", TournamentType.weekly);
            MonthlyTournament = new ScheduledTournament("MonthlyTournament", TournamentType.monthly);
        }
    }

    /// <summary>
    /// Only the daily tournament's ScheduleEvent is called here, and the returned ID is not kept.
    /// </summary>
    private void RefreshScheduledEvents()
    {
        DailyTournament.ScheduleEvent();
    }

    /// <summary>
    /// The field names must match those read in LoadScheduledEvents for a save to load back.
    /// </summary>
    private void SerializeScheduledEvents()
    {
        JSONObject ScheduledEvents = new JSONObject();
        ScheduledEvents.AddField("DailyTournament", DailyTournament.SerializeEvent());
        ScheduledEvents.AddField("WeeklyTournament", WeeklyTournament.SerializeEvent());
        ScheduledEvents.AddField("MonthlyTournament", MonthlyTournament .SerializeEvent());

        IxroNix.PlayerPrefs.SetString(playerPrefsKey, ScheduledEvents.ToString());
    }
    #region Schedule Events

    public void RegisterTournament(TournamentNewsItem newsItem)
    {

    }

    #endregion

}
