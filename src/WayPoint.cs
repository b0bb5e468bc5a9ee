/*
 * Marks a stop on the NPC routes. It keeps itself in the GameController's waypoint list while
 * enabled, rolls a random WaitTime once, holds the NPC that currently claims it and colours its
 * sprite by state. SetWasUsed and SetWasQuery hide the shop animator on a false-to-true change,
 * and Reset frees the stop and shows it again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

public class WayPoint : MonoBehaviour {
  SpriteRenderer MySpriteRenderer;
  public PointTypeEnum PointType;

  [HideInInspector]
	public float WaitTime;
	public float MinWaitTime;
	public float MaxWaitTime;


  public bool WasUsed = false;
  public bool WasQuery = false;

  public Animator ShopLadyAnimator;

  public float UsedAtTimeSinceStartStamp = 0.0f;

  public int OldVarID = 0;
  public int NewVarID = 0;

  public CharacterDefinition DefAfterUse;

  [HideInInspector]
  public NPCController CurrentNPC;


  void OnEnable() {
    GameController.Get().WayPoints.Add(this);
  }

  void OnDisable() {
    if (GameController.Get()) {
      GameController.Get().WayPoints.Remove(this);
    }
  }

  void Awake() {
    MySpriteRenderer = GetComponent<SpriteRenderer>();
    if (MySpriteRenderer) {
    }

    WaitTime = Random.Range(MinWaitTime, MaxWaitTime);
  }


  public enum PointTypeEnum {
    Default, StallWithHats, StallWithBarber, StallWithCloths
  }

  void Update() {
    if (MySpriteRenderer) {
      if (CurrentNPC) {
        MySpriteRenderer.color = Color.red;
      } else if (WasUsed && GameController.Get().PhaseTimer >= UsedAtTimeSinceStartStamp) {
        MySpriteRenderer.color = Color.magenta;
      } else {
        MySpriteRenderer.color = Color.green;
      }
    }
  }

  public void Reset() {
    CurrentNPC = null;
    if (ShopLadyAnimator) {
      ShopLadyAnimator.SetTrigger("Show");
    }
  }

  public void SetWasUsed(bool value) {
    // Hide fires only when the flag goes from false to true; setting it false does not show the
    // lady again, Reset does.
    if (value && WasUsed != value) {
      if (ShopLadyAnimator) {
        ShopLadyAnimator.SetTrigger("Hide");

      }
    }
     
    WasUsed = value;
  }

  public void SetWasQuery(bool value) {
    if (value && WasQuery != value) {
      if (ShopLadyAnimator) {
        ShopLadyAnimator.SetTrigger("Hide");

      }
    }
    WasQuery = value;
  }

  /// <summary>
  /// Adds a component of original's runtime type to this GameObject and copies its public fields by
  /// reflection; properties and non-public fields are not copied.
  /// </summary>
  public T CopyComponent<T>(T original) where T : Component {
    System.Type type = original.GetType();
    Component copy = gameObject.AddComponent(type);
    FieldInfo[] fields = type.GetFields();
    foreach (FieldInfo field in fields) {
      field.SetValue(copy, field.GetValue(original));
    }
    return copy as T;
  }
}
