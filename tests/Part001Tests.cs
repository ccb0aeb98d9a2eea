// Tests of the IxroNix framework of part 001: tweens, singletons, game state, audio, toasts, modals, entity data,
// and the rules of its maths, easing, colour, enum and prefs helpers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxroNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneKit;

/// <summary>
/// Exercises the framework's runtime parts inside a fresh test world, then checks its pure helpers
/// against fixed inputs. The runtime tests build objects by hand and advance the host a frame, a
/// coroutine or a wait condition at a time. They then assert on what those objects show afterwards.
/// Each test that needs the world starts with TestWorld.Fresh, so singletons, time scale and prefs
/// from an earlier test do not leak in. The helper tests need no world and compare exact values,
/// which the comments beside them trace.
/// </summary>
public class Part001Tests
{
    // ---- jobs ----

    [Fact]
    public void TweenReachesItsEndValueOverFramesAndWaitForTweenWaitsForIt()
    {
        TestWorld.Fresh();
        var group = new GameObject("fader").AddComponent<CanvasGroup>();
        group.alpha = 0f;
        bool finished = false;
        float midway = -1f, afterWait = -1f;
        // A linear tween from 0 to 1 over half a second. WaitForTween and ValidID look it up by
        // the returned id, and the callback must have run by the time it ends.
        int id = TweenTG.Tween(group, 0f, 1f, 0.5f, Easing.Mode.Linear, () => finished = true);

        // RunCoroutine has to drive the local iterator to its end, or the two values it records
        // would still be -1 at the asserts.
        TestWorld.RunCoroutine(Wait());
        IEnumerator Wait()
        {
            // One frame in, the alpha must be strictly between its ends, neither still 0 nor
            // already 1.
            yield return null;
            midway = group.alpha;
            yield return new WaitForTween(id);
            afterWait = group.alpha;
        }

        Assert.InRange(midway, 0.01f, 0.99f);
        Assert.Equal(1f, afterWait);
        // Once the tween has finished, its id no longer counts as valid.
        Assert.False(TweenTG.ValidID(id));
        Assert.True(finished);
    }

    [Fact]
    public void TweenRulesNegativeTimeIsUnscaledZeroIsRefusedGroupsStopTogether()
    {
        TestWorld.Fresh();
        var group = new GameObject("fader").AddComponent<CanvasGroup>();
        var paused = new GameObject("paused").AddComponent<CanvasGroup>();
        // With time stopped, only an unscaled tween can advance. The finally puts the scale back
        // so later tests are not frozen.
        Time.timeScale = 0f;
        try
        {
            // This scaled tween is the control case: it must stay valid and leave its alpha at 0
            // while time is stopped.
            int scaled = paused.Tween(0f, 1f, 0.2f);
            // A negative duration asks for unscaled time, so this tween finishes despite the zero
            // time scale, within the 30 frames RunUntil allows.
            int id = group.TweenTo(1f, -0.2f);
            TestWorld.RunUntil(() => !TweenTG.ValidID(id), 30, "an unscaled tween at time scale 0");
            Assert.Equal(1f, group.alpha);
            Assert.True(TweenTG.ValidID(scaled));
            Assert.Equal(0f, paused.alpha);
        }
        finally { Time.timeScale = 1f; }

        // A zero duration is refused with -1, and a WaitForTween on -1 stops waiting at once
        // instead of hanging.
        Assert.Equal(-1, TweenTG.Tween(group, 0f, 1f, 0f));
        Assert.False(new WaitForTween(-1).keepWaiting);

        var tweens = new TweenTGGroup();
        // Two 5 s tweens, one on alpha and one on scale, are long enough to still be running after
        // three frames.
        int a = group.Tween(1f, 0f, 5f), b = TweenTG.Tween(group.transform, TransformVector3.Scale, Vector3.one, Vector3.zero, 5f);
        tweens.Add(a, b);
        Assert.True(new WaitForTweenGroup(tweens).keepWaiting);
        EngineHost.RunFrames(3);
        float alpha = group.alpha;
        // Stopping the group leaves values where they are. Three more frames do not change the
        // alpha, and neither id nor the group stays valid.
        tweens.Stop();
        EngineHost.RunFrames(3);
        Assert.Equal(alpha, group.alpha);
        Assert.False(TweenTG.ValidID(a) || TweenTG.ValidID(b) || tweens.IsValid());
    }

    [Fact]
    public void SingletonKeepsOneInstanceAndRemovesDuplicates()
    {
        TestWorld.Fresh();
        // Instance yields a manager even though none was placed in the scene, under the name
        // checked next.
        TweenTGManager first = TweenTGManager.Instance;
        Assert.Equal("_TweenTGManager", first.name);

        var duplicate = new GameObject("second manager");
        duplicate.AddComponent<TweenTGManager>();
        // After one frame the duplicate's whole GameObject has been destroyed, which Unity's
        // overloaded == reports as null. Instance still returns the first manager.
        EngineHost.RunFrame();

        Assert.True(duplicate == null);
        Assert.Same(first, TweenTGManager.Instance);
        // With the first manager deactivated, Instance must hand back an active one.
        // FindObjectsOfType skips inactive objects, so exactly one active manager must remain.
        first.gameObject.SetActive(false);
        Assert.True(TweenTGManager.Instance.gameObject.activeInHierarchy);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<TweenTGManager>());
    }

    /// <summary>
    /// Counts Init calls so the test can check that Init ran exactly once.
    /// </summary>
    class Keeper : SingletonBehaviour<Keeper> { public int inits; protected override void Init() { inits++; } }
    /// <summary>
    /// Fails the test from inside Awake if Keeper.Instance is null at that moment.
    /// </summary>
    class ReadsKeeperOnAwake : MonoBehaviour { void Awake() { Assert.NotNull(Keeper.Instance); } }

    [Fact]
    public void ASingletonReadBeforeItsOwnAwakeKeepsItsObject()
    {
        TestWorld.Fresh();
        var scene = new GameObject("scene");
        // Both children go under an inactive parent so their Awakes run only when it is activated,
        // with the reader attached first.
        scene.SetActive(false);
        var reader = new GameObject("reader");
        var holder = new GameObject("keeper");
        reader.transform.SetParent(scene.transform);
        holder.transform.SetParent(scene.transform);
        reader.AddComponent<ReadsKeeperOnAwake>();
        Keeper keeper = holder.AddComponent<Keeper>();

        // Activating the parent wakes both children. The keeper must survive its own Awake after
        // being read, stay the instance, and have run Init once.
        scene.SetActive(true);
        EngineHost.RunFrame();

        Assert.False(keeper == null);
        Assert.Same(keeper, Keeper.Instance);
        Assert.Equal(1, keeper.inits);
    }

    [Fact]
    public void GameControlSwitchesStateTellsSubscribersAndGoesBack()
    {
        TestWorld.Fresh();
        GameControl control = GameControl.Instance;
        var seen = new List<GameState>();
        Action<GameState> listener = s => seen.Add(s);
        control.OnChangedState += listener;           // a new subscriber hears the current state at once
        Assert.Equal(new[] { GameState.Preloading }, seen);

        // The repeated MainMenu is ignored. Going back restores MainMenu while LastState keeps
        // Modal, so seen holds the replay plus one entry per real change.
        control.SwitchGameState(GameState.MainMenu);
        control.SwitchGameState(GameState.MainMenu);  // same state: nobody is told
        control.SwitchGameState(GameState.Modal);
        control.GoBackToPreviousState();
        Assert.Equal(new[] { GameState.Preloading, GameState.MainMenu, GameState.Modal, GameState.MainMenu }, seen);
        Assert.Equal(GameState.MainMenu, GameControl.CurrentState);
        Assert.Equal(GameState.Modal, GameControl.LastState);

        control.OnChangedState += s => { };
        control.OnChangedState -= listener;           // removing replays nothing and stops the calls
        control.SwitchGameState(GameState.BullSelect);
        Assert.Equal(4, seen.Count);
    }

    [Fact]
    public void AudioManagerPlaysAndStopsAPieceOnItsChannel()
    {
        TestWorld.Fresh();
        AudioManager audio = AudioManager.Instance;
        // Finds a child source currently playing the named clip; null means no source plays it.
        AudioSource Playing(string clip) => audio.GetComponentsInChildren<AudioSource>().FirstOrDefault(s => s.isPlaying && s.clip.name == clip);

        // PlayStoppable returns a handle whose Stop ends just this piece, and the second argument
        // makes it loop.
        var home = audio.PlayStoppable(AudioManager.Music.BG_Home, true);
        Assert.NotNull(Playing("BG_Home"));
        Assert.True(Playing("BG_Home").loop);
        // Two frames later the loop is still playing.
        EngineHost.RunFrames(2);
        Assert.NotNull(Playing("BG_Home"));

        audio.PlayPiece(AudioManager.UI.GenericButton);
        Assert.NotNull(Playing("GenericButton"));

        // Music has two sources: a third loop is dropped rather than cutting one off.
        audio.PlayPiece(AudioManager.Music.BG_Crowd, true);
        audio.PlayPiece(AudioManager.Music.BG_Arena, true);
        Assert.Null(Playing("BG_Arena"));

        // Stopping the home handle ends only that piece; the crowd loop keeps playing.
        home.Stop();
        Assert.Null(Playing("BG_Home"));
        Assert.NotNull(Playing("BG_Crowd"));
        // Asking for the MainMenu game state's music returns no handle.
        Assert.Null(audio.PlayStoppable(GameState.MainMenu));
    }

    [Fact]
    public void ToastManagerShowsToastsInTurnAndHidesThem()
    {
        TestWorld.Fresh();
        var root = new GameObject("Toasts", typeof(RectTransform));
        // The root stays inactive while its fields are wired, so the manager's Awake sees them
        // when the root is activated.
        root.SetActive(false);
        var toasts = root.AddComponent<GenericToastManager>();
        var top = root.AddComponent<CanvasGroup>();
        var holder = Child<RectTransform>(root.transform, "Holder");
        var content = Child<CanvasGroup>(holder, "Content");
        var iconHolder = Child<RectTransform>(holder, "IconHolder");
        Text title = Child<Text>(content.transform, "Title"), message = Child<Text>(content.transform, "Message"), counter = Child<Text>(content.transform, "Counter");
        // holdTime 0.5 and animTime 0.2 keep each toast short enough for the frame limits the
        // waits below allow.
        Set(toasts, ("topCanvasGroup", top), ("toastHolder", holder), ("contentRect", content.GetComponent<RectTransform>()),
            ("contentCanvasGroup", content), ("toastIconHolder", iconHolder), ("toastIcon", Child<Image>(iconHolder, "Icon")),
            ("titleText", title), ("messageText", message), ("toastCounterText", counter), ("holdTime", 0.5f), ("animTime", 0.2f));
        ((RectTransform)root.transform).sizeDelta = new Vector2(1000f, 200f);
        holder.sizeDelta = new Vector2(400f, 100f);
        root.SetActive(true);
        // Before any toast, the whole bar is invisible.
        Assert.Equal(0f, top.alpha);

        GenericToastManager.Instance.ShowToast("Buckle Unlocked!", "First ride");
        GenericToastManager.Instance.ShowToast("Rider", "STREAK: 2");
        // The holder waits off to the left at -(1000/2 + 400/2) = -700, half the root's width plus
        // half its own, and slides to 0 as the toast shows.
        Assert.Equal(-700f, holder.anchoredPosition.x);
        TestWorld.RunUntil(() => top.alpha == 1f, 60, "the first toast shown");
        Assert.Equal(0f, holder.anchoredPosition.x);
        // The counter reads position over queue length, so the first of two queued toasts shows
        // 1/2. No icon was given, so the icon holder stays off.
        Assert.Equal(("Buckle Unlocked!", "First ride", "1/2"), (title.text, message.text, counter.text));
        Assert.False(iconHolder.gameObject.activeSelf);

        // The second toast takes over after the first one's hold. Its content fades back in before
        // the whole bar fades out.
        TestWorld.RunUntil(() => counter.text == "2/2", 60, "the second toast");
        Assert.Equal(("Rider", "STREAK: 2"), (title.text, message.text));
        TestWorld.RunUntil(() => content.alpha == 1f, 30, "the second toast faded in");
        TestWorld.RunUntil(() => top.alpha == 0f, 120, "the toasts hidden");
    }

    /// <summary>
    /// Searches inactive children too, so hidden parts such as the Message text or the Cancel
    /// button can still be found. First throws if no child has the name.
    /// </summary>
    static T Named<T>(Component root, string name) where T : Component
    {
        return root.GetComponentsInChildren<T>(true).First(c => c.name == name);
    }

    [Fact]
    public void GenericModalOpensAndAnswers()
    {
        TestWorld.Fresh();
        // The modal is expected to end up parented under this Canvas.
        new GameObject("Canvas").AddComponent<Canvas>();
        var prefab = EngineHost.NewPrefab("Modal");
        prefab.AddComponent<RectTransform>();
        var modalPrefab = prefab.AddComponent<UIGenericModal>();
        var ok = Child<Button>(prefab.transform, "Ok");
        var cancel = Child<Button>(prefab.transform, "Cancel");
        Child<UIStaticText>(ok.transform, "OkLabel");
        Child<UIStaticText>(cancel.transform, "CancelLabel");
        Set(modalPrefab, ("m_buttonOk", ok), ("m_buttonCancel", cancel), ("m_header", Child<UIStaticText>(prefab.transform, "Header")),
            ("m_message", Child<UIStaticText>(prefab.transform, "Message")));

        bool? answer = null;
        bool okCalled = false;
        // The null arguments leave the message and the cancel button hidden, and Yes becomes the
        // ok label, as the asserts below check.
        UIGenericModal modal = UIGenericModal.CreateModal(prefab, null, "Quit ride?", null, "Yes", null,
            onOk: () => okCalled = true, onFinished: b => answer = b);

        Assert.Equal("Canvas", modal.transform.parent.name);
        Assert.Equal("Quit ride?", Named<UIStaticText>(modal, "Header").text);
        Assert.False(Named<UIStaticText>(modal, "Message").gameObject.activeSelf);
        Assert.Equal("Yes", Named<UIStaticText>(modal, "OkLabel").text);
        Assert.False(Named<Button>(modal, "Cancel").gameObject.activeSelf);

        // Pressing Ok calls onOk and passes true to onFinished. The modal is then destroyed, which
        // Unity completes by the next frame.
        Named<Button>(modal, "Ok").onClick.Invoke();
        Assert.True(answer);
        Assert.True(okCalled);
        EngineHost.RunFrame();
        Assert.True(modal == null);
    }

    class Part001Entities : EntityDataManager<Part001Entities, EntityData>
    {
        /// <summary>
        /// The resource name the manager loads its entities from.
        /// </summary>
        protected override string assetPath { get { return "Part001Entities"; } }
    }

    [Fact]
    public void EntityDataManagerLoadsEntitiesFromAResourcesFile()
    {
        TestWorld.Fresh();
        // Adds the folder holding that file to the resource lookup before Instance first loads.
        EngineHost.AddResourcesFolder(Path.Combine(TestWorld.Root, "tests", "Part001Resources"));

        Part001Entities entities = Part001Entities.Instance;

        // Entities come back in file order. Lookups by an unknown id or name return null rather
        // than throwing.
        Assert.Equal(new[] { "Percolator", "Bodacious" }, entities.Collection.Select(e => e.name));
        Assert.Equal("Bodacious", entities.GetEntityByID(7).name);
        Assert.Equal("bull_percolator", entities.GetEntityByName("Percolator").graphicAssetName);
        Assert.Null(entities.GetEntityByID(99));
        Assert.Null(entities.GetEntityByName("Tornado"));
        Assert.Contains(entities.GetRandom(), entities.Collection);
    }

    // ---- rules ----

    [Fact]
    public void BezierCurveEndsAtItsControlPointsAndBlendsBetween()
    {
        var a = new Vector3(0, 0, 0); var b = new Vector3(1, 2, 0); var c = new Vector3(2, 0, 0); var d = new Vector3(3, 2, 0);
        var quadratic = new BezierCurve(a, b, c);
        // At t = 0.5 the weights are 0.25, 0.5 and 0.25, giving (0,0) + (0.5,1) + (0.5,0) = (1,1).
        // A t outside 0..1 lands on the end points.
        Assert.Equal(new Vector3(1, 1, 0), quadratic.GetPoint(0.5f));
        Assert.Equal(a, quadratic.GetPoint(-1f));
        Assert.Equal(c, quadratic.GetPoint(2f));
        // The cubic weights 1/8, 3/8, 3/8, 1/8 give x = (0+3+6+3)/8 = 1.5 and y = (0+6+0+6)/8 = 1.
        // Five points use 1, 4, 6, 4, 1 over 16, giving x = 32/16 = 2 and y = 1. Two points give
        // their midpoint (2.5, 1).
        Assert.Equal(new Vector3(1.5f, 1, 0), new BezierCurve(a, b, c, d).GetPoint(0.5f));
        Assert.Equal(new Vector3(2f, 1, 0), new BezierCurve(a, b, c, d, new Vector3(4, 0, 0)).GetPoint(0.5f));
        Assert.Equal(new Vector3(2.5f, 1, 0), new BezierCurve(new List<Vector3> { c, d }).GetPoint(0.5f));
        Assert.Equal(Vector3.zero, new BezierCurve(Enumerable.Repeat(b, 6).ToList()).GetPoint(0.5f));
    }

    [Fact]
    public void MathRulesRemapRoundWithinAndBlend()
    {
        // Remap takes (5-0)/(10-0) = 0.5 and gives 100 + 0.5·100 = 150. An input of 15 gives 1.5
        // and so 250, with no clamping.
        Assert.Equal(15f, MathTG.LerpUnclamped(0f, 10f, 1.5f));
        Assert.Equal(150f, MathTG.Remap(5f, 0f, 10f, 100f, 200f));
        Assert.Equal(250f, MathTG.Remap(15f, 0f, 10f, 100f, 200f));
        // RoundToNearest works in steps: 2.34/0.1 = 23.4 rounds to 23, giving 2.3; 2.3/0.5 = 4.6
        // rounds to 5, giving 2.5.
        Assert.Equal(2.3f, 2.34f.RoundToNearest(0.1f));
        Assert.Equal(2.5f, 2.3f.RoundToNearest(0.5f));
        // IsWithin counts its bounds by default. Passing false excludes them, so 1 is not within
        // 1..2.
        Assert.True(MathTG.IsWithin(1f, 1f, 2f));
        Assert.False(MathTG.IsWithin(1f, 1f, 2f, false));
        var items = new List<MathTG.FloatBlendValueItem> { new MathTG.FloatBlendValueItem(0f, 10f), new MathTG.FloatBlendValueItem(1f, 20f), new MathTG.FloatBlendValueItem(3f, 0f) };
        // The keys 0, 1 and 3 map to 10, 20 and 0. At 0.5 the value is halfway from 10 to 20, so
        // 15. At 2 it is halfway from 20 to 0, so 10. Past the last key the last value 0 holds,
        // and an empty list gives 0.
        Assert.Equal(15f, MathTG.BlendFloatsLinear(0.5f, items));
        Assert.Equal(10f, MathTG.BlendFloatsLinear(2f, items));
        Assert.Equal(0f, MathTG.BlendFloatsLinear(9f, items));
        Assert.Equal(0f, MathTG.BlendFloatsLinear(1f, new List<MathTG.FloatBlendValueItem>()));
    }

    [Fact]
    public void RandomAndRangeStayWithinTheirBounds()
    {
        var bounds = new Bounds(new Vector3(1, 2, 3), new Vector3(2, 4, 6));
        // 200 samples, each inside the box centred on (1,2,3) with size (2,4,6): x from 0 to 2, y
        // from 0 to 4, z from 0 to 6.
        for (int i = 0; i < 200; i++)
        {
            Vector3 p = RandomTG.WithinBounds(bounds);
            Assert.True(bounds.Contains(p), p.ToString());
        }
        // A null or empty list yields default(T): null for strings, 0 for ints.
        Assert.Null(((List<string>)null).GetRandomEntry());
        Assert.Equal(0, new List<int>().GetRandomEntry());
        Assert.Equal("only", new List<string> { "only" }.GetRandomEntry());
        var seen = new HashSet<int>();
        var list = new List<int> { 1, 2, 3 };
        // The chance that one of three items is never drawn in 200 tries is at most 3·(2/3)^200,
        // so all three should appear.
        for (int i = 0; i < 200; i++) seen.Add(list.GetRandomEntry());
        Assert.Equal(3, seen.Count);

        var range = new IxroNix.Range { Min = 2f, Max = 6f };
        // 0.25 maps to 2 + 0.25·(6-2) = 3. An input of 2 would give 10 but is held at Max 6.
        Assert.Equal(3f, range.Evaluate(0.25f));
        Assert.Equal(6f, range.Evaluate(2f));
    }

    enum Tier { Rookie, Pro, Champion }
    class TierName : SerializableEnum<Tier> { }

    [Fact]
    public void SerializableEnumReadsItsStoredName()
    {
        // The value is parsed from the stored name. An empty name gives Rookie, the enum's zero
        // value.
        Assert.Equal(Tier.Champion, JsonUtility.FromJson<TierName>("{\"enumValueString\":\"Champion\"}").Value);
        Assert.Equal(Tier.Rookie, JsonUtility.FromJson<TierName>("{\"enumValueString\":\"\"}").Value);
    }

    /// <summary>
    /// Supplies one theory case for each Easing.Mode value.
    /// </summary>
    public static IEnumerable<object[]> EasingModes() => Enum.GetValues(typeof(Easing.Mode)).Cast<object>().Select(m => new[] { m });

    [Theory]
    [MemberData(nameof(EasingModes))]
    public void EveryEasingStartsAtZeroAndEndsAtOne(Easing.Mode mode)
    {
        // The last argument is the number of decimal places compared: 4 here and 3 for the
        // interpolations.
        Assert.Equal(0f, Easing.Ease(mode, 0f), 4);
        Assert.Equal(1f, Easing.Ease(mode, 1f), 4);
        Assert.Equal(10f, EasingUtility.Interpolate(10f, 20f, 0f, mode), 3);
        Assert.Equal(20f, EasingUtility.Interpolate(10f, 20f, 1f, mode), 3);
    }

    [Fact]
    public void EasingCurvesHaveTheirShapeBetweenTheEnds()
    {
        // EaseInQuadratic at 0.5 gives 0.25, so 10 + 2.5 = 12.5. OutQuad gives 1 - 0.5² = 0.75, so
        // 17.5. EaseInOutQuad in its first half is 2t², and 2·0.0625 = 0.125.
        Assert.Equal(12.5f, EasingUtility.Interpolate(10f, 20f, 0.5f, Easing.Mode.EaseInQuadratic), 4);
        Assert.Equal(17.5f, EasingUtility.Interpolate(10f, 20f, 0.5f, Easing.Mode.OutQuad), 4);
        Assert.Equal(0.125f, Easing.Ease(Easing.Mode.EaseInOutQuad, 0.25f), 4);
        Assert.Equal(0.5f, Easing.Ease(Easing.Mode.InOutCubic, 0.5f), 4);
        // The back curves overshoot past 1 on the way out and dip below 0 on the way in.
        Assert.True(Easing.Ease(Easing.Mode.BackEaseOut, 0.7f) > 1f);
        Assert.True(Easing.Ease(Easing.Mode.InBack, 0.2f) < 0f);
        Assert.Equal(new Vector2(5f, 10f), EasingUtility.Interpolate(Vector2.zero, new Vector2(10f, 20f), 0.5f));
    }

    [Fact]
    public void ColorHelpersChangeOnlyTheirPart()
    {
        var c = new Color(0.1f, 0.2f, 0.3f, 0.4f);
        // SetAlpha and SetRGB return new colours; Color is a struct, so c keeps its alpha 0.4.
        Assert.Equal(new Color(0.1f, 0.2f, 0.3f, 1f), c.SetAlpha(1f));
        Assert.Equal(new Color(1f, 0f, 1f, 0.4f), c.SetRGB(Color.magenta));
        Assert.Equal(0.4f, c.a);
        // ToHex writes only RGB, each channel clamped to 0..1: 2 becomes FF and -1 becomes 00, and
        // the alpha 0.5 is dropped.
        Assert.Equal("#FFA500", ColorTG.orange.ToHex());
        Assert.Equal("#FF0000", new Color(2f, -1f, 0f, 0.5f).ToHex());
    }

    [Fact]
    public void PlayerPrefsKeepValuesInTheCacheUntilFlush()
    {
        TestWorld.Fresh();
        // Sound is unset, so the default true comes back. The writes that follow stay in the cache
        // and do not reach Unity's prefs yet.
        Assert.True(IxroNix.PlayerPrefs.GetBool("Sound", true));
        IxroNix.PlayerPrefs.SetBool("Sound", false);
        IxroNix.PlayerPrefs.SetString("Rider", "Rider_JordanReyes");
        Assert.False(IxroNix.PlayerPrefs.GetBool("Sound", true));
        Assert.Equal("Rider_JordanReyes", IxroNix.PlayerPrefs.GetString("Rider"));
        Assert.False(UnityEngine.PlayerPrefs.HasKey("Sound"));

        // Flush writes the cache through, storing the bool false as the int 0.
        IxroNix.PlayerPrefs.Flush();
        Assert.Equal(0, UnityEngine.PlayerPrefs.GetInt("Sound", 5));
        Assert.Equal("Rider_JordanReyes", UnityEngine.PlayerPrefs.GetString("Rider"));

        // A key the cache does not hold is read from Unity's prefs, where the int 1 reads as true.
        UnityEngine.PlayerPrefs.SetInt("Saved", 1);
        Assert.True(IxroNix.PlayerPrefs.GetBool("Saved", false));

        // While shutting down, writes go straight to Unity's prefs. The finally clears the flag
        // for later tests.
        PlayerPrefsManager.isShuttingDown = true;
        try
        {
            IxroNix.PlayerPrefs.SetBool("Late", true);
            Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt("Late"));
        }
        finally { PlayerPrefsManager.isShuttingDown = false; }
    }
}
