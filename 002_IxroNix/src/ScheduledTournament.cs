/*
 * Stores notification schedule data that is written to and read from JSON by hand. ScheduledEvent
 * holds a notification ID and three dates, and ScheduledTournament adds a repeat type and a reset
 * weekday. Each JSON constructor reads the fields that the matching SerializeEvent writes.
 */
using UnityEngine;
using System;

//small datacollection class that needs custom serilaiation 
//doenst need to inherit anything

internal class ScheduledEvent
{
    protected DateTime notificationDate;
    protected DateTime startDate;
    protected DateTime endDate;
    protected string notificationID;

    public ScheduledEvent()
    {

    }

    /// <summary>
    /// Only the notification ID is restored from JSON. The three dates keep their default values.
    /// </summary>
    public ScheduledEvent(JSONObject source)
    {
        notificationID = source["notificationID"].stringValue;
    
    }

    public bool isNotificationScheduled()
    {
        return false;
    }

    /// <summary>
    /// The base version clears the ID and returns the resulting empty string.
    /// </summary>
    public virtual string ScheduleEvent()
    {
        notificationID = string.Empty;
        return notificationID;
    }

    public virtual JSONObject SerializeEvent()
    {
        JSONObject serialized = new JSONObject();
        serialized.AddField("notificationID", notificationID);

        return serialized;
    }
}

internal class ScheduledTournament : ScheduledEvent
{

    private DayOfWeek resetWeekDay;
    private TournamentType eventType;

    public ScheduledTournament(JSONObject source) :base (source)
    {

        // An unknown or missing type string leaves oneTime. SerializeEvent writes the enum member
        // name, so a saved daily, weekly or monthly type reads back unchanged.
        eventType = TournamentType.oneTime;
        string typeString = source["eventType"].stringValue;
        if (typeString == "daily")
        {
            eventType = TournamentType.daily;
        }
        else if (typeString == "weekly")
        {
            eventType = TournamentType.weekly;
        }
        else if (typeString == "monthly")
        {
            eventType = TournamentType.monthly;
        }

        // Stored as the enum's int value, e.g. Sunday is 0 and Monday is 1.
        resetWeekDay = (DayOfWeek)source["resetWeek"].numericValue;

    }

    public ScheduledTournament(string Name, TournamentType type)
    {
        eventType = type;

        // New schedules reset on Monday.
        resetWeekDay = DayOfWeek.Monday;
    }

    public override JSONObject SerializeEvent()
    {
       JSONObject serialized = base.SerializeEvent();
       serialized.AddField("eventType", eventType.ToString());
       serialized.AddField("resetWeek", (int)resetWeekDay);

        return serialized;
    }

    /// <summary>
    /// Returns the stored ID without clearing it, unlike the base version.
    /// </summary>
    public override string ScheduleEvent()
    {
		return notificationID;
    }
}
