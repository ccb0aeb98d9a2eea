using UnityEngine;

/// <summary>
/// A singleton behaviour, that adds some extra info to the bare minimum SingletonBehaviour. </br>
/// Overrides the SingletonBehaviour.Instance to change error information and behaviour if the object in question is unactive.
/// </summary>
/// <typeparam name="T"></typeparam>
public class SimpleSingletonBehaviour<T> : SingletonBehaviour<T> where T : SingletonBehaviour<T>
{
    /// <summary>
    /// Unlike the base, never creates an instance; a missing one logs and returns null.
    /// </summary>
    new public static T Instance
    {
        get
        {
            if (SingletonBehaviour<T>._instance == null)
            {
                Debug.LogError("Cannot find singleton of type " + typeof(T).ToString());
            }
            else if (!SingletonBehaviour<T>._instance.gameObject.activeInHierarchy)
            {
                // Reading Instance reactivates an inactive singleton object.
                SingletonBehaviour<T>._instance.gameObject.SetActive(true);
            }
            return SingletonBehaviour<T>._instance;
        }
    }
}
