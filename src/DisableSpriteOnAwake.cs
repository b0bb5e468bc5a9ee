/*
 * Hides the object's SpriteRenderer at startup if one exists, then disables this component.
 */
using UnityEngine;

public class DisableSpriteOnAwake : MonoBehaviour
{
    private void Awake()
    {
        var spriteRenderer = base.GetComponent<SpriteRenderer>();
        if (spriteRenderer)
        {
            spriteRenderer.enabled = false;
        }
        base.enabled = false;
    }
}
