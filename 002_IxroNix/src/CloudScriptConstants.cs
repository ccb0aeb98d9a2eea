/// <summary>
/// Values the game passes to its cloud script functions.
/// </summary>
public static class CloudScriptConstants
{
	/// <summary>
	/// The title data key that holds the price of a retry; buyRetry charges the amount stored
	/// there, the same value the results panel shows.
	/// </summary>
	public const string RETRY_COST = "DefaultRetryCost";
}
