// Part of the engine stand-in (no engine type): the player loop the start program and the tests drive. A frame runs
// the actions queued with Later, pending Starts, FixedUpdate, Update, coroutines, LateUpdate, OnGUI, end-of-frame
// waits, then the destroys; time advances 1/30 s a frame (game time scaled by Time.timeScale).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Root objects, in order; children hang below them.</summary>
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        internal static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<GameObject> s_Prefabs = new List<GameObject>();
        static List<Action> s_Later = new List<Action>();
        static int s_FrameCount;
        static bool s_InFrame;

        public static int FrameCount { get { return s_FrameCount; } }

        public static void RunFrame()
        {
            if (s_InFrame) throw new InvalidOperationException("RunFrame was called from inside a frame.");
            s_InFrame = true;
            try
            {
                s_FrameCount++;
                Time.Advance();
                List<Action> later = s_Later;
                s_Later = new List<Action>();
                foreach (Action a in later)
                {
                    try { a(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                RunPendingStarts();
                Broadcast("FixedUpdate");
                CoroutineScheduler.Resume(CoroutineScheduler.Phase.Fixed);
                Broadcast("Update");
                CoroutineScheduler.Resume(CoroutineScheduler.Phase.Update);
                Broadcast("LateUpdate");
                GUI.s_InPass = true;
                Broadcast("OnGUI");
                GUI.s_InPass = false;
                GUI.s_Pressed.Clear();
                CoroutineScheduler.Resume(CoroutineScheduler.Phase.EndOfFrame);
                ProcessDestroys();
            }
            finally
            {
                s_InFrame = false;
            }
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) RunFrame();
        }

        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                RunFrame();
            }
            return done();
        }

        /// <summary>The host presses an immediate-mode button: in the next frame's OnGUI pass, GUI.Button with this
        /// label returns true.</summary>
        public static void PressGUIButton(string label)
        {
            GUI.s_Pressed.Add(label);
        }

        public static void Later(Action action)
        {
            s_Later.Add(action);
        }

        public static void RegisterScene(string name, Action build)
        {
            SceneManager.Register(name, build);
        }

        public static void AddResourcesFolder(string path)
        {
            Resources.AddFolder(path);
        }

        /// <summary>An asset the project ships under a Resources path (a prefab built with NewPrefab, say), so
        /// that Resources.Load finds it; Reset forgets it.</summary>
        public static void AddResource(string path, Object asset)
        {
            Resources.Register(path, asset);
        }

        /// <summary>A new empty prefab: an object outside the scene (inactive in the hierarchy, found by no search,
        /// kept across scene loads) to build and then clone with Instantiate, as the host's stand-in for a prefab
        /// asset. Its clones are ordinary scene objects.</summary>
        public static GameObject NewPrefab(string name)
        {
            var go = new GameObject(name);
            s_Objects.Remove(go);
            go.m_IsPrefab = true;
            s_Prefabs.Add(go);
            return go;
        }

        /// <summary>Sends OnApplicationQuit to the scripts of active objects, as the engine does on quitting.</summary>
        public static void ApplicationQuit()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) Messages.Send(mb, "OnApplicationQuit");
        }

        /// <summary>Tests: every object is gone (without messages), scenes and pending work are forgotten, and time is
        /// back to 0.</summary>
        public static void Reset()
        {
            var everything = AllObjects();
            foreach (GameObject prefab in s_Prefabs) Collect(prefab.transform, everything);
            s_Prefabs.Clear();
            foreach (GameObject go in everything)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
            }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_PendingStart.Clear();
            foreach (Object o in s_PendingDestroy) o.m_Destroyed = true;
            s_PendingDestroy.Clear();
            s_Later.Clear();
            GUI.s_Pressed.Clear();
            CoroutineScheduler.s_Running.Clear();
            s_FrameCount = 0;
            Time.ResetClock();
            SceneManager.ResetScenes();
            Resources.ClearCache();
            PlayerPrefs.Unload();
        }

        /// <summary>Every live object, depth first from the roots.</summary>
        internal static List<GameObject> AllObjects()
        {
            var all = new List<GameObject>();
            foreach (GameObject root in s_Objects) Collect(root.transform, all);
            return all;
        }

        static void Collect(Transform t, List<GameObject> all)
        {
            all.Add(t.m_GameObject);
            foreach (Transform child in t.m_Children) Collect(child, all);
        }

        /// <summary>After an object's active state in the hierarchy changed: its scripts and those below it get
        /// Awake/OnEnable or OnDisable, and inactive objects lose their coroutines.</summary>
        internal static void RefreshActivation(GameObject go)
        {
            var list = new List<GameObject>();
            Collect(go.transform, list);
            foreach (GameObject g in list)
            {
                if (g.m_Destroyed) continue;
                bool active = g.activeInHierarchy;
                foreach (Component c in g.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.m_Destroyed) continue;
                    if (!active) mb.StopAllCoroutines();
                    mb.RefreshState();
                }
            }
        }

        static void RunPendingStarts()
        {
            for (int guard = 0; guard < 100 && s_PendingStart.Count > 0; guard++)
            {
                MonoBehaviour[] pending = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (MonoBehaviour mb in pending)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Destroyed || mb.m_Started || !mb.isActiveAndEnabled) continue;
                    mb.m_Started = true;
                    Messages.Send(mb, "Start");
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Started && mb.isActiveAndEnabled) Messages.Send(mb, message);
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100 && s_PendingDestroy.Count > 0; guard++)
            {
                Object[] pending = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in pending) DestroyNow(o);
            }
        }

        /// <summary>Destroys at once: a GameObject's scripts (and those below it) get OnDisable, then OnDestroy
        /// (if they were ever awake); a component alone likewise; any other object is just marked.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                var list = new List<GameObject>();
                Collect(go.transform, list);
                foreach (GameObject g in list)
                    foreach (Component c in g.m_Components.ToArray()) Disable(c);
                foreach (GameObject g in list)
                    foreach (Component c in g.m_Components.ToArray()) Kill(c);
                Transform parent = go.transform.m_Parent;
                if (parent == null) s_Objects.Remove(go);
                else parent.m_Children.Remove(go.transform);
                foreach (GameObject g in list)
                {
                    g.m_Destroyed = true;
                    foreach (Component c in g.m_Components) c.m_Destroyed = true;
                }
            }
            else if (comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + comp.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    obj.m_DestroyPending = false;
                    return;
                }
                Disable(comp);
                Kill(comp);
                if (comp.m_GameObject != null) comp.m_GameObject.m_Components.Remove(comp);
                comp.m_Destroyed = true;
            }
            else obj.m_Destroyed = true;
        }

        static void Disable(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.m_Destroyed) return;
            mb.StopAllCoroutines();
            if (mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = false;
                Messages.Send(mb, "OnDisable");
            }
        }

        static void Kill(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.m_Destroyed) return;
            s_Behaviours.Remove(mb);
            if (mb.m_Awoken) Messages.Send(mb, "OnDestroy");
            mb.StopAllCoroutines();
            mb.m_Destroyed = true;
        }
    }
}
