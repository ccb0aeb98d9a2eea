/// <summary>
/// Serializable wrapper around an inspector-assigned Image that caches its Transform; Setup must be
/// called before Transform returns anything but null.
/// </summary>
[System.Serializable]
public class ImageElementUI
{

    [UnityEngine.SerializeField] private UnityEngine.UI.Image image;
    public UnityEngine.UI.Image Image { get { return image; } }

    private UnityEngine.Transform transform;
    public UnityEngine.Transform Transform { get { return transform; } }

    public UnityEngine.GameObject GameObject { get { return image.gameObject; } }

    public void Setup()
    {
        transform = image.GetComponent<UnityEngine.Transform>();
    }

}
