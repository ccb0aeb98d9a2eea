/// <summary>
/// The athlete a collectible card shows. The names are the catalog "Type" strings
/// CardCollectible parses.
/// </summary>
public enum CollectibleType
{
	UNDEFINED,
	RIDER,
	BULL
}
