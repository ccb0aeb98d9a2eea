/*
 * Describes one bull pen and exposes its side, spawn point and camera mount. OpenDoor swings the
 * door with a half-second eased tween, and CloseDoor snaps it shut. The two Get methods pick
 * random positions inside the jump-out and camera-start volumes.
 */
using UnityEngine;

public class BullRack : MonoBehaviour
{
    [SerializeField]
    private bool isLeft;

    [SerializeField]
    private float targetRotation;
    [SerializeField]
    private Transform door;
    [SerializeField]
    private Transform spawn;
    [SerializeField]
    private Transform cameraMount;
    [SerializeField]
    private BoxCollider jumpoutVolume;
    [SerializeField]
    private BoxCollider dynamicCameraStartVolume;

    private Quaternion originalRotation;

    public bool IsLeft
    {
        get
        {
            return isLeft;
        }
    }

    public Transform Spawn
    {
        get
        {
            return spawn;
        }
    }

    public Transform CameraMount
    {
        get
        {
            return cameraMount;
        }
    }

    private void Awake()
    {
        // The closed pose is captured once, so every opening tween starts from it and CloseDoor
        // returns to it.
        originalRotation = door.rotation;
    }

    public void OpenDoor()
    {
        SingletonBehaviour<IxroNix.TweenTGManager>.Instance.StartTween(0.5f, delegate (float t)
        {
            // targetRotation is an absolute world yaw, not an offset from the closed pose.
            door.rotation = IxroNix.EasingUtility.Interpolate(originalRotation, Quaternion.AngleAxis(targetRotation, Vector3.up), t, IxroNix.Easing.Mode.SineInOut);
        });
    }

    public void CloseDoor()
    {
        door.rotation = originalRotation;
    }

    public Vector3 GetJumpoutPosition()
    {
        Vector3 jumpoutPos = IxroNix.RandomTG.WithinBounds(jumpoutVolume.bounds);
        // Flattened to ground height 0, whereas the camera start position keeps the volume's
        // height.
        jumpoutPos.y = 0;

        return jumpoutPos;
    }

    public Vector3 GetDynamicCameraStartPosition()
    {
        Vector3 dynamicCamPos = IxroNix.RandomTG.WithinBounds(dynamicCameraStartVolume.bounds);

        return dynamicCamPos;
    }
}
