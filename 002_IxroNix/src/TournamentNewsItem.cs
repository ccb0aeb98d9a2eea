/*
 * Reads a tournament announcement's start date, repeat type and three reward strings from the news
 * item's JSON. It derives the end date from the type and registers itself with
 * ScheduledEventManager when scheduled.
 */
using System;
using UnityEngine;

class TournamentNewsItem : AdvancedNewsItem
{
    private DateTime date;
    private TournamentType tournamentType;
    private DateTime startDate;
    private string firstReward;
    private string secondReward;
    private string thirdReward;


    /// <summary>
    /// The end is the start plus one day, seven days or one calendar month, and one-time
    /// tournaments end at their start. AddMonths clamps to the month's length, so a start on the
    /// 31st ends on the last day of a 30-day month.
    /// </summary>
    private DateTime endDate
    {
        get
        {
            switch (tournamentType)
            {
                case TournamentType.daily: return startDate.AddDays(1);
                case TournamentType.weekly: return startDate.AddDays(7);
                case TournamentType.monthly: return startDate.AddMonths(1);
                default: return startDate;
            }
        }
    }

    public TournamentNewsItem(NewsItemType newsItemType, JSONObject content) : base(newsItemType, content)
    {
        // DateTime.Parse throws FormatException when StartDate cannot be parsed.
        startDate = DateTime.Parse(content["StartDate"].stringValue);

        string type = content["TournamentType"].stringValue;
        // An unrecognised type string leaves tournamentType at the enum's default value.
        if (type == "daily")
        {
            tournamentType = TournamentType.daily;
        }
        else if (type == "weekly")
        {
            tournamentType = TournamentType.weekly;
        }
        else if (type == "monthly")
        {
            tournamentType = TournamentType.monthly;
        }
        else if (type == "oneTime")
        {
            tournamentType = TournamentType.oneTime;
        }
        firstReward = content["firstReward"].stringValue;
        secondReward = content["secondReward"].stringValue;
        thirdReward = content["thirdReward"].stringValue;
    }

    public override void ScheduleEvent()
    {
        base.ScheduleEvent();

        // Runs after the base scheduling step.
        ScheduledEventManager.Instance.RegisterTournament(this);
    }
}
