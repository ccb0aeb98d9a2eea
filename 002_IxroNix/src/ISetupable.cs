/// <summary>
/// A scene object a session sets up once its scene is loaded.
/// </summary>
public interface ISetupable
{
	/// <summary>
	/// Returns what to run again when the session restarts.
	/// </summary>
	System.Action Setup();
}
