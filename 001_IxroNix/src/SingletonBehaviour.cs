using UnityEngine;
using System;

/// <summary>
/// A simple singleton behaviour to be used on monobehaviours, that aren't bound to a particular scene. </br>
/// This means, that duplicates are removed from the scene, and scene changes have no effect.
/// </summary>
/// <typeparam name="T"></typeparam>
public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
{
    protected Action OnInitialized;
    protected bool initializable;
    protected bool duplicateObject;

    public SingletonBehaviour()
    { }
    public static bool AssertInstance()
    {
        //in some cases (prefabwindow), this method can be called outside of play mode, in which case we want to not assert
        if (Application.isPlaying == false) return false;
        //do we already have an instance created?
        if (SingletonBehaviour<T>._instance == null)
        {
            AssertSingleton();
        }
        return true;
    }

    public static bool InstanceExists()
    {
        return _instance != null;
    }
    /// <summary>
    /// The first Awake claims the singleton; later copies destroy their whole GameObject and skip
    /// Init.
    /// </summary>
    protected virtual void Awake()
    {
        if (SingletonBehaviour<T>._instance == null || SingletonBehaviour<T>._instance == this)
        {
            SingletonBehaviour<T>._instance = this as T;
            initializable = true;
        }
        else
        {
            initializable = false;
            duplicateObject = true;
        }

        if (duplicateObject) RemoveDuplicateObject();

        if (initializable)
        {
            Init();
            // OnInitialized must be assigned before Awake runs, otherwise it is missed.
            if (OnInitialized != null) OnInitialized();
        }
    }

    protected virtual void Init() { }

    // this is public and since unity has overriden the == operator on UnityEngine.Object so you can do a null check via `== null` so this works
    public static T Instance
    {
        get
        {
            if (SingletonBehaviour<T>._instance == null)
            {
                // Finds an existing component or creates a new object; Awake on the new component
                // assigns the instance.
                AssertSingleton();
            }
            else if (!SingletonBehaviour<T>._instance.gameObject.activeInHierarchy)
            {
                SingletonBehaviour<T>._instance.gameObject.SetActive(true);
            }
            return SingletonBehaviour<T>._instance;
        }
    }

    protected static T _instance;
    public static T rawInstanceReference {
        get { return _instance; }
    }

    private static void AssertSingleton()
    {
        // Only active objects are found, so an inactive existing instance leads to a second one
        // being created.
        T[] components = GameObject.FindObjectsOfType<T>();
        if (components != null && components.Length >= 1)
        {
            SingletonBehaviour<T>._instance = components[0] as T;
            if (components.Length > 1)
            {
                for (int i = 1; i < components.Length; i++)
                {
                    components[i].RemoveDuplicateObject();
                }
            }
        }
        if (SingletonBehaviour<T>._instance == null)
        {
            GameObject go = new GameObject("_" + typeof(T).Name);
            go.AddComponent<T>();
        }
        else
        {   
            // Existing instances are renamed with the full type name, while created ones use the
            // short name.
            SingletonBehaviour<T>._instance.name = "_" + typeof(T).FullName;
        }
    }

    public void RemoveDuplicateObject()
    {
        // Destroys the whole GameObject, including any other components on it.
        Destroy(gameObject);
    }
}
