/*
 * Eases the main camera toward TargetPosition each frame, then, when CameraMoveLimitCollider is
 * set, shifts it so the visible screen rectangle stays inside the collider's bounds. Awake seeds
 * both positions from the starting transform, so the camera holds still until TargetPosition
 * changes.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public Vector3 TargetPosition;
    public Collider CameraMoveLimitCollider;

    private Vector3 NewCameraPos;

    private void Awake()
    {
        this.NewCameraPos = base.transform.position;
        this.TargetPosition = base.transform.position;
    }

    private void Update()
    {
        // Closes a fixed share of the remaining gap per frame, e.g. 6 × 0.0167 ≈ 10% at 60 fps;
        // unscaled time keeps it moving when the time scale is zero.
        this.NewCameraPos = Vector3.Lerp(this.NewCameraPos, this.TargetPosition, 6f * Time.unscaledDeltaTime);
        Camera.main.transform.position = this.NewCameraPos;
        if (this.CameraMoveLimitCollider)
        {
            // Screen corners in world space: bottom-left, top-left and bottom-right; half
            // of their spread is the view's half-extent.
            Vector3 bottomLeft = Camera.main.ScreenToWorldPoint(new Vector3(0f, 0f));
            Vector3 topLeft = Camera.main.ScreenToWorldPoint(new Vector3(0f, Screen.height));
            Vector3 bottomRight = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0f));
            Vector3 position = Camera.main.transform.position;
            // If the view is wider than the bounds, both x checks fire and the right edge wins;
            // likewise the top edge wins for y.
            if (bottomLeft.x < this.CameraMoveLimitCollider.bounds.min.x)
            {
                // E.g. min.x of -10 and a view width of 8 give x = -6, putting the left edge
                // exactly on -10.
                position.x = this.CameraMoveLimitCollider.bounds.min.x + (bottomRight.x - bottomLeft.x) * 0.5f;
            }
            if (bottomRight.x > this.CameraMoveLimitCollider.bounds.max.x)
            {
                position.x = this.CameraMoveLimitCollider.bounds.max.x - (bottomRight.x - bottomLeft.x) * 0.5f;
            }
            if (bottomLeft.y < this.CameraMoveLimitCollider.bounds.min.y)
            {
                position.y = this.CameraMoveLimitCollider.bounds.min.y + (topLeft.y - bottomLeft.y) * 0.5f;
            }
            if (topLeft.y > this.CameraMoveLimitCollider.bounds.max.y)
            {
                position.y = this.CameraMoveLimitCollider.bounds.max.y - (topLeft.y - bottomLeft.y) * 0.5f;
            }
            Camera.main.transform.position = position;
        }
    }
}
