/*
 * Shows the application's version string in a text label when the object starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionStringUI : MonoBehaviour
{
    [SerializeField]
    private Text label;
    private void Start()
    {
        label.text = Application.version;
    }
}
