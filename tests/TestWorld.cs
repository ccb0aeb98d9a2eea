// Shared set-up for the tests: the engine is one static world, so tests run one at a time and
// each starts from an empty world, a fresh PlayFab player and empty saved prefs.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestWorld
{
    static bool foldersAdded;

    public static string Root
    {
        get
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Game.csproj"))) dir = dir.Parent;
            return dir.FullName;
        }
    }

    /// <summary>An empty world: no objects, time 0, a new server player, no saved prefs.</summary>
    public static void Fresh()
    {
        EngineHost.Reset();
        PlayFab.PlayFabServer.Reset();
        PlayFab.PlayFabSettings.TitleId = null;
        if (!foldersAdded)
        {
            // The tests' saved prefs go to a folder of their own, never the player's.
            Environment.SetEnvironmentVariable("IXRONIX_DATA_PATH", Path.Combine(Path.GetTempPath(), "ixronix-tests-" + Environment.ProcessId));
            EngineHost.AddResourcesFolder(Path.Combine(Root, "001_IxroNix", "src", "Resources"));
            EngineHost.AddResourcesFolder(Path.Combine(Root, "002_IxroNix", "src", "Resources"));
            foldersAdded = true;
        }
        // A new run of the app: the game's static listeners are gone with the old objects.
        foreach (Type type in typeof(GameControl).Assembly.GetTypes())
        {
            if (type.IsGenericTypeDefinition) continue;
            for (Type t = type; t != null && t.Assembly == type.Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly && !f.IsLiteral) f.SetValue(null, null);
                }
            }
        }
        IxroNix.PlayerPrefsManager.isShuttingDown = false;
        UnityEngine.PlayerPrefs.DeleteAll();
        foreach (string cache in new[] { "values", "unsaved" })
        {
            object field = typeof(IxroNix.PlayerPrefs).GetField(cache, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            field.GetType().GetMethod("Clear").Invoke(field, null);
        }
    }

    /// <summary>Runs frames until done() holds; fails the test past the limit.</summary>
    public static void RunUntil(Func<bool> done, int maxFrames = 3000, string what = "the condition")
    {
        Assert.True(EngineHost.RunUntil(done, maxFrames), "not reached within " + maxFrames + " frames: " + what);
    }

    /// <summary>What the engine log printed while run ran.</summary>
    public static string Logged(Action run)
    {
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { run(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }

    /// <summary>Runs with the PlayFab stand-in reading a copy of its title file, changed.</summary>
    public static void WithTitle(Action<JObject> change, Action run)
    {
        JObject title = JObject.Parse(File.ReadAllText(PlayFab.PlayFabServer.TitleFilePath));
        change(title);
        string path = Path.Combine(Path.GetTempPath(), "ixronix-tests-title-" + Environment.ProcessId + ".json");
        File.WriteAllText(path, title.ToString());
        PlayFab.PlayFabServer.TitleFilePath = path;
        try { run(); }
        finally { PlayFab.PlayFabServer.TitleFilePath = null; }
    }

    /// <summary>Runs a coroutine on a fresh host object until it ends.</summary>
    public static void RunCoroutine(IEnumerator routine, int maxFrames = 3000)
    {
        bool finished = false;
        var host = new GameObject("test coroutine host").AddComponent<CoroutineHost>();
        host.StartCoroutine(Wrap(routine, () => finished = true));
        RunUntil(() => finished, maxFrames, "the coroutine's end");
    }

    static IEnumerator Wrap(IEnumerator routine, Action done)
    {
        yield return routine;
        done();
    }

    class CoroutineHost : MonoBehaviour { }
}

static class TestBoot
{
    public const string MainScene = "Main_8toGlory";

    /// <summary>Registers the main scene as the start program does: the initializer with its
    /// splash-music prefab, and the loading screen.</summary>
    public static void RegisterMainScene()
    {
        var splashPrefab = EngineHost.NewPrefab("SplashScreenBGSound");
        splashPrefab.AddComponent<AudioSource>();
        splashPrefab.AddComponent<SplashScreenBGSound>();
        EngineHost.RegisterScene(MainScene, () =>
        {
            new GameObject("EighttoGloryInitializer").AddComponent<EighttoGloryInitializer>().splashScreenBGprefab = splashPrefab;
            var loading = new GameObject("LoadingScreenUI");
            loading.AddComponent<CanvasGroup>();
            loading.AddComponent<LoadingScreenUI>();
        });
    }

    /// <summary>A fresh world booted through the game's own start until the main menu.</summary>
    public static void ToMainMenu()
    {
        TestWorld.Fresh();
        IxroNix.PlayerPrefs.SetBool("CompletedRideTutorial", true);
        IxroNix.PlayerPrefs.Flush();
        RegisterMainScene();
        UnityEngine.SceneManagement.SceneManager.LoadScene(MainScene);
        TestWorld.RunUntil(() => GameControl.CurrentState == GameState.MainMenu, 3000, "the main menu");
    }
}
