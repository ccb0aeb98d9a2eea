// Part of the engine stand-in (no engine type): what Object.Instantiate does. A GameObject (or a component's
// GameObject) is cloned with its whole tree: every component, with its serialized fields copied (public ones and
// [SerializeField] ones; every field of the engine's own component types); lists and arrays are copied, [Serializable]
// plain objects cloned, and a reference to an object or component inside the tree points at its clone. The clone is a
// root named "X(Clone)"; if it is active its scripts get Awake and OnEnable. Other objects are copied field by field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        /// <summary>True while a tree is being built, so that no message runs before all fields are copied.</summary>
        internal static bool Building;
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        internal static Object Clone(Object original, Action<Transform> place)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, typeof(Object), new Dictionary<object, object>(), 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = go ?? comp.gameObject;
            var map = new Dictionary<object, object>();
            GameObject clone;
            bool wasBuilding = Building;
            Building = true;
            try
            {
                clone = BuildTree(source, null, map);
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component && !(pair.Key is Transform))
                        CopyFields(pair.Key, pair.Value, typeof(Component), map, 0);
            }
            finally
            {
                Building = wasBuilding;
            }
            clone.name = source.name + "(Clone)";
            if (place != null) place(clone.transform);
            if (!Building && clone.activeInHierarchy) EngineHost.RefreshActivation(clone);
            return go != null ? (Object)clone : (Object)map[comp];
        }

        static GameObject BuildTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            Type[] rect = source.transform is RectTransform ? new[] { typeof(RectTransform) } : null;
            var clone = new GameObject(source.name, rect);
            clone.m_ActiveSelf = source.m_ActiveSelf;
            clone.tag = source.tag;
            map[source] = clone;
            Transform st = source.transform, ct = clone.transform;
            map[st] = ct;
            if (parent != null)
            {
                EngineHost.s_Objects.Remove(clone);
                ct.m_Parent = parent;
                parent.m_Children.Add(ct);
            }
            CopyFields(st, ct, typeof(Component), map, 0);
            ct.m_Parent = parent;
            ct.m_Children.Clear();
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(cc);
                Behaviour b = c as Behaviour;
                if (b != null) ((Behaviour)cc).m_Enabled = b.m_Enabled;
                map[c] = cc;
            }
            foreach (Transform child in st.m_Children) BuildTree(child.m_GameObject, ct, map);
            return clone;
        }

        /// <summary>Public fields not marked [NonSerialized], and [SerializeField] ones; never static or readonly.</summary>
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        /// <summary>What the engine's serializer gives a new script: no serialized string, list, array or
        /// [Serializable] class field of the game's is left null (nested up to the serializer's depth).</summary>
        internal static void FillSerializedDefaults(object target, int depth)
        {
            if (depth > 7) return;
            for (Type t = target.GetType(); t != null && t.Assembly != EngineAssembly && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.DeclaringType != t || !IsSerialized(f) || f.GetValue(target) != null) continue;
                    Type ft = f.FieldType;
                    object value = null;
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray && ft.GetArrayRank() == 1) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                    else if (ft.IsClass && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && ft.IsDefined(typeof(SerializableAttribute), false)
                        && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    {
                        value = Activator.CreateInstance(ft, true);
                        FillSerializedDefaults(value, depth + 1);
                    }
                    if (value != null) f.SetValue(target, value);
                }
            }
        }

        static void CopyFields(object from, object to, Type stopAt, Dictionary<object, object> map, int depth)
        {
            for (Type t = from.GetType(); t != null && t != stopAt && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
                bool engine = t.Assembly == EngineAssembly;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    bool copy = engine
                        ? !f.IsStatic && !f.IsLiteral && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        : IsSerialized(f);
                    if (!copy) continue;
                    object value;
                    if (TryCopyValue(f.GetValue(from), f.FieldType, map, depth, out value)) f.SetValue(to, value);
                }
            }
        }

        /// <summary>The value the clone's field gets; false where the engine would not serialize the field (it then
        /// keeps what the clone's constructor gave it).</summary>
        static bool TryCopyValue(object value, Type type, Dictionary<object, object> map, int depth, out object result)
        {
            result = value;
            if (value == null) return !type.IsValueType;
            Object obj = value as Object;
            if (obj != null)
            {
                object mapped;
                if (map.TryGetValue(obj, out mapped)) result = mapped;
                return true;
            }
            Type vt = value.GetType();
            if (vt.IsPrimitive || vt.IsEnum || value is string || vt.IsValueType) return true;
            if (type.IsInterface || type == typeof(object)) return false;
            if (depth > 8) return false;
            Array array = value as Array;
            if (array != null)
            {
                Type et = vt.GetElementType();
                Array copy = Array.CreateInstance(et, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object item;
                    if (TryCopyValue(array.GetValue(i), et, map, depth + 1, out item)) copy.SetValue(item, i);
                }
                result = copy;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = vt.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(vt);
                foreach (object element in (IList)value)
                {
                    object item;
                    copy.Add(TryCopyValue(element, et, map, depth + 1, out item) ? item : null);
                }
                result = copy;
                return true;
            }
            bool serializable = vt.IsDefined(typeof(SerializableAttribute), false) && !typeof(IDictionary).IsAssignableFrom(vt);
            if ((serializable || vt.Assembly == EngineAssembly) && !vt.IsAbstract)
            {
                object copy;
                try { copy = Activator.CreateInstance(vt, true); }
                catch (MissingMethodException) { copy = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(vt); }
                CopyFields(value, copy, typeof(object), map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }
    }
}
