// The host's part of the engine: it does what the main scene and the player would do at launch,
// and no more. It points the engine stand-in at the game's Resources folders, registers the main
// scene with its entry object, loads it and runs frames until the game reaches the main menu or
// the tutorial ride has started (the arena scene is not written, so it stops there).
//
//   dotnet run --project start [-- --completed-tutorial] [-- --restart] [-- --frames N]
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    const string MainScene = "Main_8toGlory";

    static int Main(string[] args)
    {
        var argList = new List<string>(args);
        int maxFrames = 30 * 120;
        int at = argList.IndexOf("--frames");
        if (at >= 0) maxFrames = int.Parse(argList[at + 1]);

        string root = FindRoot();
        EngineHost.AddResourcesFolder(Path.Combine(root, "001_IxroNix", "src", "Resources"));
        EngineHost.AddResourcesFolder(Path.Combine(root, "002_IxroNix", "src", "Resources"));
        Console.WriteLine("[Host] saved prefs in " + Application.persistentDataPath);

        if (argList.Contains("--completed-tutorial"))
        {
            // What the arena's tutorial ride writes when the player finishes it.
            IxroNix.PlayerPrefs.SetBool("CompletedRideTutorial", true);
            IxroNix.PlayerPrefs.Flush();
        }

        // The splash-music prefab the initializer instantiates: an asset, outside the scene.
        var splashPrefab = EngineHost.NewPrefab("SplashScreenBGSound");
        splashPrefab.AddComponent<AudioSource>();
        splashPrefab.AddComponent<SplashScreenBGSound>();

        EngineHost.RegisterScene(MainScene, () =>
        {
            var entry = new GameObject("EighttoGloryInitializer");
            entry.AddComponent<EighttoGloryInitializer>().splashScreenBGprefab = splashPrefab;
            // The scene's loading screen: the overlay fades the CanvasGroup on its own object.
            var loading = new GameObject("LoadingScreenUI");
            loading.AddComponent<CanvasGroup>();
            loading.AddComponent<LoadingScreenUI>();
        });

        var seen = new List<GameState>();
        bool subscribed = false;
        Func<bool> watch = () =>
        {
            if (!subscribed && GameControl.InstanceExists())
            {
                subscribed = true;
                GameControl.Instance.OnChangedState += state => { seen.Add(state); Console.WriteLine("[Host] state: " + state); };
            }
            return false;
        };

        SceneManager.LoadScene(MainScene);
        bool ok = Run(watch, () => GameControl.CurrentState == GameState.MainMenu || TutorialStarted(), maxFrames);

        if (ok && argList.Contains("--restart") && GameControl.CurrentState == GameState.MainMenu)
        {
            Console.WriteLine("[Host] GameControl.Restart");
            int before = seen.Count;
            GameControl.Instance.Restart(null);
            ok = Run(watch, () => seen.Count > before + 1 && GameControl.CurrentState == GameState.MainMenu, maxFrames);
        }

        // The app quits here, as the player would close it: the game saves what it holds.
        EngineHost.ApplicationQuit();
        Console.WriteLine("[Host] states seen: " + string.Join(", ", seen));
        if (!ok)
        {
            Console.WriteLine("[Host] stopped at the frame limit (" + maxFrames + " frames) in state " + GameControl.CurrentState);
            return 1;
        }
        if (TutorialStarted())
        {
            Console.WriteLine("[Host] the tutorial session has started; its arena scene '"
                + TournamentManager.Instance.ActiveSession.arenaName
                + "' is not part of this build, so the run stops here");
        }
        else
        {
            Console.WriteLine("[Host] reached " + GameControl.CurrentState + " after " + EngineHost.FrameCount + " frames");
        }
        return 0;
    }

    static bool TutorialStarted()
    {
        return TournamentManager.InstanceExists() && TournamentManager.Instance.ActiveSession != null;
    }

    static bool Run(Func<bool> each, Func<bool> done, int maxFrames)
    {
        return EngineHost.RunUntil(() => { each(); return done(); }, maxFrames);
    }

    static string FindRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Game.csproj"))) dir = dir.Parent;
        if (dir == null) throw new InvalidOperationException("Game.csproj not found above " + AppContext.BaseDirectory);
        return dir.FullName;
    }
}
