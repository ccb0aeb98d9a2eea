// Stand-in for the engine's UnityEngine.RectTransformUtility. Nothing is projected: screen points are taken as world
// points on the UI plane (as for a screen-space overlay canvas, whose world units are screen pixels), whatever the
// camera.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>The screen point in the rectangle's local space; true, since the UI plane is always hit.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local);
            Rect r = rect.rect;
            return local.x >= r.x && local.x <= r.x + r.width && local.y >= r.y && local.y <= r.y + r.height;
        }
    }
}
