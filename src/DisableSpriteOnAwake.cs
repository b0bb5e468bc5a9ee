using UnityEngine;

/// <summary>
/// Hides the sprite at startup, then disables itself since it has nothing else to do.
/// </summary>
public class DisableSpriteOnAwake : MonoBehaviour
{
    private void Awake()
    {
        var component = base.GetComponent<SpriteRenderer>();
        if (component)
        {
            component.enabled = false;
        }
        base.enabled = false;
    }
}
