/*
 * Turns on one randomly chosen direct child at startup, after switching the others off or, with
 * ActivateManyObjects, on or off at even odds. Options bias the pick toward later children and
 * avoid repeating the previous pick; AlreadyRandomized stops Awake from running it again.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChildRandomizer : MonoBehaviour
{
    public bool LastObjectsAreMorePossible;
    public bool DifferentThanLast;
    public bool ActivateManyObjects;
    public bool AlreadyRandomized;

    private List<GameObject> Children = new List<GameObject>();
    private int LastID = -1;

    private void Awake()
    {
        if (this.AlreadyRandomized)
        {
            return;
        }
        this.Randomize();
        this.AlreadyRandomized = true;
    }

    public void Randomize()
    {
        Transform[] componentsInChildren = base.GetComponentsInChildren<Transform>(true);
        this.Children.Clear();
        foreach (Transform child in componentsInChildren)
        {
            // GetComponentsInChildren also returns this object and deeper descendants, inactive
            // ones included; only direct children are kept.
            if (child.parent == base.transform)
            {
                if (this.ActivateManyObjects)
                {
                    child.gameObject.SetActive(Random.value >= 0.5f);
                }
                else
                {
                    child.gameObject.SetActive(false);
                }
                this.Children.Add(child.gameObject);
            }
        }
        var attempts = 15;
        var index = 0;
        while (true)
        {
            index = Random.Range(0, this.Children.Count);
            if (this.LastObjectsAreMorePossible)
            {
                // Skews toward 1, so later children win more often: with 4 children, a draw of 0.5
                // gives weight 0.875 and index 3.
                var weight = 1f - Mathf.Pow(1f - Random.value, 3f);
                index = (int)(this.Children.Count * weight);
                if (index >= this.Children.Count)
                {
                    index = this.Children.Count - 1;
                }
            }
            // Allows at most 15 redraws before a repeat is accepted, which a single child always
            // uses up.
            if (!this.DifferentThanLast || this.LastID < 0 || attempts <= 0 || index != this.LastID)
            {
                break;
            }
            attempts--;
        }
        this.LastID = index;
        this.Children[index].SetActive(true);
    }
}
