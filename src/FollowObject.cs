/*
 * Each frame moves this object to the screen-space point of Target plus Offset.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour
{
    public GameObject Target;
    public Vector3 Offset;

    private void Update()
    {
        base.transform.position = Camera.main.WorldToScreenPoint(Target.transform.position + Offset);
    }
}
