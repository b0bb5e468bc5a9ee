/*
 * Rejects every canvas raycast on this object, so UI clicks pass through its graphic.
 */
using UnityEngine;

public class ELVONEXGraphicIgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter
{
    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        return false;
    }
}
