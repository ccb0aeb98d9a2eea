/// <summary>
/// The states GameControl moves between. None comes first, so it is also what CurrentState
/// gives when no GameControl exists.
/// </summary>
public enum GameState
{
	None,
	Preloading,
	Loading,
	MainMenu,
	BullSelect,
	TournamentSession,
	Modal
}
