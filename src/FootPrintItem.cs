/*
 * Button action that reveals the thief's recorded footprints near the cook and shows the searched
 * area. It spawns FootPrintPrefab at each footprint within FootPrintRange of the cook, disables
 * the button, plays the skill sound and draws a temporary Vis sprite, tinted green if any
 * footprint was found and red if none.
 */
using UnityEngine;
using UnityEngine.UI;

public class FootPrintItem : MonoBehaviour
{
    public float FootPrintRange = 2f;
    public GameObject FootPrintPrefab;
    public Sprite Vis;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void Use()
    {
        var found = false;
        var thief = GameController.Get().Thief.GetComponent<ThiefController>();
        foreach (var footPrint in thief.FootPrints)
        {
            // Distance is measured from the cook's position, not from this button.
            var offset = footPrint - GameController.Get().Cook.transform.position;
            if (offset.magnitude <= this.FootPrintRange)
            {
                var fpg = Object.Instantiate<GameObject>(this.FootPrintPrefab);
                fpg.transform.position = footPrint;
                found = true;
            }
        }
        base.GetComponent<Button>().interactable = false;
        GameController.Get().Cook.GetComponent<AudioSource>().PlayOneShot(GameController.Get().UsedSkillSND);
        var fp = new GameObject();
        var spriteRenderer = fp.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = this.Vis;
        fp.transform.position = GameController.Get().Cook.transform.position;
        fp.transform.localScale = new Vector3(FootPrintRange, FootPrintRange, FootPrintRange);
        if (found)
        {
            spriteRenderer.color = Color.green;
        }
        else
        {
            spriteRenderer.color = Color.red;
        }
        // The area marker removes itself after 3 seconds.
        Object.Destroy(fp, 3f);
    }
}
