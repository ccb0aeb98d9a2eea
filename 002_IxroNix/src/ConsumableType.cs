/// <summary>
/// What a consumable card does when used. The names are the catalog "Type" strings
/// CardConsumable parses; UNDEFINED is the retry card.
/// </summary>
public enum ConsumableType
{
	UNDEFINED,
	SPUR,
	ANTISPUR,
	HEAL,
	WIN_BOULDER
}
