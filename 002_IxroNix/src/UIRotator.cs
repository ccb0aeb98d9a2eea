/*
 * Spins a RectTransform around its z axis in degrees per second. The speed is picked once at Start
 * from rotateSpeedRange, and the direction is fixed or chosen at random.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRotator : MonoBehaviour {
    [SerializeField]
    private RotateDirection rotation;
    [SerializeField]
    private Vector2 rotateSpeedRange = new Vector2(0.0f, 0.0f);

    private RectTransform selfRect;
    private float speed;
    private bool isClockwise;

    [System.Serializable]
    public enum RotateDirection {
        Clockwise = 0,
        CounterClockwise,
        Random
    }

    private void Start () {
        selfRect = GetComponent<RectTransform>();
        speed = Random.Range(rotateSpeedRange.x, rotateSpeedRange.y);
        switch (rotation) {
            case RotateDirection.Clockwise:
                isClockwise = true;
                break;
            case RotateDirection.CounterClockwise:
                isClockwise = false;
                break;
            case RotateDirection.Random:
                // Gives about an even chance of either direction.
                isClockwise = Random.value > 0.5f;
                break;
            default:
                break;
        }
    }

    private void Update () {
        // A negative z rotation turns clockwise on screen, and the factor Time.deltaTime makes the
        // speed independent of frame rate.
        selfRect.Rotate(new Vector3(0, 0, speed * Time.deltaTime * (isClockwise ? -1 : 1)));
    }
}
