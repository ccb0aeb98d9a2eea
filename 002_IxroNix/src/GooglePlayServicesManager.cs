/*
 * Component with an empty Init method; calling it does nothing.
 */
using UnityEngine;

public class GooglePlayServicesManager : MonoBehaviour {

    public void Init()
    {
    }
}
