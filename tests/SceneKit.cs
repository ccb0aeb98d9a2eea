// Builds objects as a scene holds them: each serialized reference of a component gets a new child object
// (fields named *prefab* a prefab outside the scene, images and texts static ones), the game's own
// components among them wired alike; and reads and sets fields by name, as the inspector does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

static class SceneKit
{
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static readonly Assembly Game = typeof(BasePanelUI).Assembly;

    // A component the code gets with GetComponent on a type's or field's object.
    static readonly Dictionary<string, Type> Needs = new Dictionary<string, Type>
    {
        { "EquippableCardButton", typeof(Button) }, { "StableSelectionButton", typeof(Button) }, { "CardSelector", typeof(ScrollRect) },
        { "RiderCardSelector.selectorBackground", typeof(Button) }, { "CardElementUI.baseElement", typeof(Button) },
        { "CardSelector.actionElementPrefab", typeof(ActionCardElementUI) }, { "CardSelector.collectibleElementPrefab", typeof(CollectibleCardElementUI) },
        { "CardSelector.consumableElementPrefab", typeof(ConsumableCardElementUI) }, { "ActionCardElementUI.balanceTypeElement", typeof(Text) },
        { "ActionCardElementUI.composureTypeElement", typeof(Text) }, { "ActionCardElementUI.strengthTypeElement", typeof(Text) },
    };

    /// <summary>
    /// A component on a new object (a prefab if asked, under parent if given): setup sets what the scene sets by
    /// hand, every serialized field still empty then gets its own object, adjust changes what was made; the
    /// object is activated last, so Awake sees the wiring.
    /// </summary>
    public static T Build<T>(Action<T> setup = null, Action<T> adjust = null, Transform parent = null, bool prefab = false) where T : Component
    {
        GameObject go = prefab ? EngineHost.NewPrefab(typeof(T).Name) : new GameObject(typeof(T).Name);
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent, false);
        var made = (T)Add(go, typeof(T), typeof(T).Name, 0);
        if (setup != null) setup(made);
        Wire(made, go.transform, 0);
        if (adjust != null) adjust(made);
        go.SetActive(true);
        return made;
    }

    /// <summary>A component of that type (or the kind the key names) on go, wired down to a few levels.</summary>
    public static Component Fill(GameObject go, Type type, string key, int depth)
    {
        Component made = Add(go, type, key, depth);
        if (depth < 6) Wire(made, go.transform, depth);
        return made;
    }

    static Component Add(GameObject go, Type type, string key, int depth)
    {
        if (key == "HomeCardPanel.actionCardsPanel") type = typeof(ActionCardsPanel);  // a base-typed field
        if (type.IsAbstract) type = type.Assembly.GetTypes().First(t => type.IsAssignableFrom(t) && !t.IsAbstract);
        if (type == typeof(Image)) type = typeof(IxroNix.UIStaticImage);
        if (type == typeof(Text)) type = typeof(IxroNix.UIStaticText);
        if ((typeof(Selectable).IsAssignableFrom(type) || type == typeof(Mask)) && Find(go, typeof(Image)) == null) go.AddComponent<IxroNix.UIStaticImage>();
        Component made = Find(go, type);
        if (made == null && type == typeof(Button)) Child<IxroNix.UIStaticText>(go.transform, "Label").gameObject.AddComponent<Outline>();
        made = made ?? go.AddComponent(type);
        Extras(go, key, depth);
        for (Type t = type; t != null && t.Assembly == Game; t = t.BaseType) Extras(go, t.Name, depth);
        return made;
    }

    static Component Find(GameObject go, Type type)
    {
        return go.GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType);
    }

    static void Extras(GameObject go, string key, int depth)
    {
        Type extra;
        if (Needs.TryGetValue(key, out extra) && Find(go, extra) == null) Fill(go, extra, extra.Name, depth);
    }

    /// <summary>Also wires [Serializable] game classes (objects named "field.part"); an empty list or array gets entries.</summary>
    static void Wire(object target, Transform parent, int depth, string prefix = "")
    {
        for (Type t = target.GetType(); t != null && t.Assembly == Game; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(Fields))
            {
                if (!(f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(SerializeField)))) continue;
                string key = t.Name + "." + f.Name, name = prefix + f.Name;
                Type ft = f.FieldType;
                Type element = ft.IsArray ? ft.GetElementType() : ft.IsGenericType ? ft.GetGenericArguments()[0] : null;
                object value = f.GetValue(target);
                var list = value as IList;
                if (IsObject(ft))
                {
                    if (value as UnityEngine.Object == null) f.SetValue(target, Part(parent, name, ft, key, depth));
                }
                else if (list != null && element != null && list.Count == 0)
                {
                    int n = key == "VersusUIPanel.consumableCardButtons" ? 2 : 3;
                    object[] made = Enumerable.Range(0, n).Select(i => Element(parent, name + i, element, key, depth)).Where(e => e != null).ToArray();
                    if (!ft.IsArray) foreach (object e in made) list.Add(e);
                    else if (made.Length > 0)
                    {
                        Array array = Array.CreateInstance(element, made.Length);
                        Array.Copy(made, array, made.Length);
                        f.SetValue(target, array);
                    }
                }
                else if (value is Array entries && IsObject(element))
                {
                    for (int i = 0; i < entries.Length; i++)
                        if (entries.GetValue(i) as UnityEngine.Object == null) entries.SetValue(Part(parent, name + i, element, key, depth), i);
                }
                else if (value != null && Serialized(ft))
                {
                    Wire(value, parent, depth, name + ".");
                    f.SetValue(target, value);
                }
            }
    }

    static object Element(Transform parent, string name, Type type, string key, int depth)
    {
        if (IsObject(type)) return Part(parent, name, type, key, depth);
        if (!type.IsValueType && (!Serialized(type) || type.IsAbstract)) return null;
        object made = Activator.CreateInstance(type, true);
        if (!Serialized(type)) return made;
        Wire(made, parent, depth, name + ".");
        return made;
    }

    static bool IsObject(Type type)
    {
        return type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
    }

    static bool Serialized(Type type)
    {
        return type.Assembly == Game && !type.IsEnum && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false);
    }

    static object Part(Transform parent, string name, Type type, string key, int depth)
    {
        GameObject go = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 ? EngineHost.NewPrefab(name) : Child<Transform>(parent, name).gameObject;
        go.AddComponent<RectTransform>();
        if (type != typeof(GameObject)) return Fill(go, type, key, depth + 1);
        Extras(go, key, depth + 1);
        return go;
    }

    /// <summary>A new object under parent holding a T (its RectTransform, if T is a transform).</summary>
    public static T Child<T>(Transform parent, string name) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return typeof(Transform).IsAssignableFrom(typeof(T)) ? go.GetComponent<T>() : go.AddComponent<T>();
    }

    static FieldInfo Field(object owner, string field)
    {
        for (Type t = owner.GetType(); t != null; t = t.BaseType)
            if (t.GetField(field, Fields) != null) return t.GetField(field, Fields);
        throw new MissingFieldException(owner.GetType().Name, field);
    }

    public static T Get<T>(object owner, string field) { return (T)Field(owner, field).GetValue(owner); }

    public static void Set(object owner, string field, object value) { Field(owner, field).SetValue(owner, value); }

    /// <summary>Sets serialized fields as the inspector would.</summary>
    public static void Set(object owner, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields) Set(owner, field, value);
    }
}
