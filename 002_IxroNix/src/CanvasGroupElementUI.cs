/*
 * Serializable wrapper around a CanvasGroup that caches its Transform. Call Setup before reading
 * Transform, since it stays null until then.
 */
using UnityEngine;

[System.Serializable]
public class CanvasGroupElementUI
{
    public CanvasGroup Group { get { return group; } }
    [SerializeField]
    private CanvasGroup group = default;

    public Transform Transform { get { return transform; } }
    private Transform transform;

    public GameObject GameObject { get { return group.gameObject; } }

    public void Setup()
    {
        transform = group.GetComponent<Transform>();
    }
}
