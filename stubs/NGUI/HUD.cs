// Stand-in for the NGUI UI kit: HUD, a UI object that follows a world object. Each LateUpdate it moves to the
// target's screen position: the target is seen through targetCamera and placed through renderCamera (each, when
// unset, the camera that draws its object's layer, else the main camera).
using UnityEngine;

public class HUD : MonoBehaviour
{
    public GameObject targetObject;
    public Camera targetCamera;
    public Camera renderCamera;

    protected virtual void LateUpdate()
    {
        ApplyPosition();
    }

    protected virtual void ApplyPosition()
    {
        Vector3 screenPos;
        if (!TryGetTargetObjectScreenPosition(out screenPos)) return;
        Vector3 pos = renderCamera.ScreenToWorldPoint(screenPos);
        pos.z = transform.position.z;
        transform.position = pos;
    }

    /// <summary>Follows the target along x only.</summary>
    protected void ApplyPositionX()
    {
        Vector3 screenPos;
        if (!TryGetTargetObjectScreenPosition(out screenPos)) return;
        Vector3 pos = transform.position;
        pos.x = renderCamera.ScreenToWorldPoint(screenPos).x;
        transform.position = pos;
    }

    /// <summary>The target's position on screen; false when there is no target or no camera.</summary>
    protected bool TryGetTargetObjectScreenPosition(out Vector3 screenPos)
    {
        screenPos = Vector3.zero;
        if (targetObject == null) return false;
        if (targetCamera == null) targetCamera = CameraFor(targetObject.layer);
        if (renderCamera == null) renderCamera = CameraFor(gameObject.layer);
        if (targetCamera == null || renderCamera == null) return false;
        screenPos = targetCamera.WorldToScreenPoint(targetObject.transform.position);
        return true;
    }

    static Camera CameraFor(int layer)
    {
        foreach (Camera c in Camera.allCameras)
            if ((c.cullingMask & (1 << layer)) != 0) return c;
        return Camera.main;
    }
}
