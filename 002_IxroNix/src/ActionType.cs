/// <summary>
/// The rider stat an action card raises, in card slot order after UNDEFINED. The names are the
/// catalog "Type" strings CardAction parses.
/// </summary>
public enum ActionType
{
	UNDEFINED,
	COMPOSURE,
	BALANCE,
	STRENGTH
}
