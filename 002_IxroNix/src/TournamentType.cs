/// <summary>
/// How often a scheduled tournament repeats; oneTime is the default and does not repeat.
/// </summary>
public enum TournamentType
{
	oneTime,
	daily,
	weekly,
	monthly
}
