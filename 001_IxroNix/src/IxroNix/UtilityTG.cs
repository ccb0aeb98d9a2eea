using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace IxroNix
{
    public static class UtilityTG
    {
        /// <summary>
        /// Prints through UnityEngine.Debug with a coloured tag in front, e.g. "[IAPManager] text".
        /// The message is a string.Format format filled with args.
        /// </summary>
        public class LogObject
        {
            private string prefix;

            public LogObject(Color color, string tag)
            {
                prefix = "<color=" + color.ToHex() + ">[" + tag + "]</color> ";
            }

            public void Log(string format, params object[] args)
            {
                Debug.Log(prefix + string.Format(format, args));
            }

            public void LogWarning(string format, params object[] args)
            {
                Debug.LogWarning(prefix + string.Format(format, args));
            }

            public void LogError(string format, params object[] args)
            {
                Debug.LogError(prefix + string.Format(format, args));
            }
        }

        /// <summary>
        /// Coroutine body: waits the given seconds of game time, then calls action.
        /// </summary>
        public static IEnumerator DelayedInvoke(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }

        /// <summary>
        /// True when the string is neither null nor empty.
        /// </summary>
        public static bool IsValid(this string s)
        {
            return !string.IsNullOrEmpty(s);
        }

        /// <summary>
        /// Creates the object when the field is null, for fields that serialized data may have left
        /// unset.
        /// </summary>
        public static void InstantiateIfNull<T>(ref T obj) where T : class, new()
        {
            if (obj == null)
            {
                obj = new T();
            }
        }

        /// <summary>
        /// Assigns the enum value named by s; a name that is not in the enum leaves e unchanged.
        /// </summary>
        public static void ParseAndAssignEnum<T>(ref T e, string s) where T : struct
        {
            T parsed;
            if (Enum.TryParse(s, out parsed))
            {
                e = parsed;
            }
        }

        /// <summary>
        /// Tries the entries in a random order and returns the first one the predicate accepts,
        /// so the predicate is asked about each entry at most once and accepts exactly the one
        /// returned. The predicate gets the entry and its index. Returns default(T) when none is
        /// accepted.
        /// </summary>
        public static T GetRandomByPredicate<T>(List<T> list, Func<T, int, bool> predicate)
        {
            List<int> order = new List<int>(list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                order.Insert(UnityEngine.Random.Range(0, i + 1), i);
            }
            for (int i = 0; i < order.Count; i++)
            {
                if (predicate(list[order[i]], order[i]))
                {
                    return list[order[i]];
                }
            }
            return default(T);
        }

        /// <summary>
        /// Adds an entry for the event type to the trigger, calling action with the event data
        /// cast to T.
        /// </summary>
        public static void AddListener<T>(EventTrigger trigger, EventTriggerType type, UnityAction<T> action) where T : BaseEventData
        {
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = type;
            entry.callback.AddListener(data => action((T)data));
            trigger.triggers.Add(entry);
        }
    }
}
