/*
 * A session that reports the TUTORIAL type and ignores AddTime, so ride time never reaches the
 * 8-unit success.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorialSession : TournamentSession
{
	public TutorialSession(string arenaName) : base (arenaName)
    {
       
	}

    public override SessionType CurrentSessionType
    {
        get
        {
            return SessionType.TUTORIAL;
        }
    }

	public override void AddTime(float time)
	{ }
}
