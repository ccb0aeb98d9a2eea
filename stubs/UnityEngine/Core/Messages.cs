// Part of the engine stand-in (no engine type): finds a script's message methods (Awake, Start, Update, ...) by
// reflection, private and inherited ones too, and runs the most-derived declaration. An exception is logged as an
// error and ends only that call, as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static readonly Type[] NoArgs = new Type[0];

        internal static MethodInfo Find(Type type, string name, Type[] args)
        {
            Dictionary<string, MethodInfo> perType;
            if (!s_Cache.TryGetValue(type, out perType)) s_Cache[type] = perType = new Dictionary<string, MethodInfo>();
            MethodInfo found;
            if (perType.TryGetValue(name, out found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, flags, null, args, null);
                if (m != null && !m.IsAbstract && !m.ContainsGenericParameters) { found = m; break; }
            }
            perType[name] = found;
            return found;
        }

        internal static void Send(Object target, string name)
        {
            Invoke(target, Find(target.GetType(), name, NoArgs), null);
        }

        static void Invoke(Object target, MethodInfo m, object[] args)
        {
            if (m == null) return;
            object result;
            try
            {
                result = m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return;
            }
            IEnumerator routine = result as IEnumerator;
            MonoBehaviour mb = target as MonoBehaviour;
            if (routine != null && mb != null && !mb.m_Destroyed) mb.StartCoroutine(routine);
        }
    }
}
