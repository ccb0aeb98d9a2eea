// The developer tools: each run through its own code, as a developer would use it.
using UnityEngine;
using Xunit;

public class DeveloperToolsTests
{
    [Fact]
    public void PressingTheNotificationTestersButtonPrintsItsLine()
    {
        TestWorld.Fresh();
        new GameObject("tester").AddComponent<LocalNotificationTester>();
        // The tester runs two frames before logging starts, so only the lines printed after that
        // are counted.
        EngineHost.RunFrames(2);

        string log = TestWorld.Logged(() =>
        {
            EngineHost.RunFrames(2);
            EngineHost.PressGUIButton("register");
            EngineHost.RunFrame();
        });

        // Exactly one line is expected, so a press that printed twice would fail as well as one
        // that printed nothing.
        Assert.Equal(1, CountOf("You clicked the button!", log));
    }

    [Fact]
    public void TheSdkTestersPlayFabLoginWithItsPlaceholderTitleIdFails()
    {
        TestBoot.ToMainMenu();
        var tester = new GameObject("SDKTester").AddComponent<SDKTester>();

        string log = TestWorld.Logged(() =>
        {
            tester.PlayFab_Login();
            EngineHost.RunFrames(5);
        });

        Assert.Contains("Attempting PlayFab_Login()", log);
        Assert.Contains("Failed PlayFab_Login(): Invalid title id: YOUR_TITLE_ID", log);
        Assert.DoesNotContain("Success PlayFab_Login()", log);
    }

    [Fact]
    public void TheConnectionManagerReportsALoggedInClient()
    {
        TestBoot.ToMainMenu();

        string log = TestWorld.Logged(() =>
        {
            PlayFabConnectionManager.AssertInstance();
            // Runs 152 frames; within them the manager must report the logged-in client exactly
            // once.
            EngineHost.RunFrames(5 * 30 + 2);
        });

        Assert.Equal(1, CountOf("Client is logged in", log));
    }

    static int CountOf(string line, string log)
    {
        // Counts occurrences by how much the log shrinks when they are removed: log "ab ab" with
        // line "ab" gives (5 - 1) / 2 = 2.
        return (log.Length - log.Replace(line, "").Length) / line.Length;
    }
}
