/*
 * Gives an object a memory of who came near it. During the cook phase it checks every registered
 * NPC and the thief each frame. For each one within Range in the XY plane, it finds or creates a
 * MemoryEntry and records where that character was seen.
 */
using UnityEngine;
using System.Collections.Generic;

public class Sensor : MonoBehaviour {
  public float Range = 5.0f;

  /// <summary>
  /// Entries are matched through CharacterDefinition.Compare, so characters that compare equal
  /// share one entry, while one that matches none gets a new entry; nothing here removes entries.
  /// </summary>
  public List<MemoryEntry> Memory = new List<MemoryEntry>();

  // Update is called once per frame
  void Update () {
    if (GameController.Get().CurrentPhase == GAMEPHASE.COOKPHASE) {
      List<NPCController> tNPCs = GameController.Get().NPCs;
      foreach (NPCController tNPC in tNPCs) {  // Loop through List with foreach
        Vector3 tDir = tNPC.transform.position - gameObject.transform.position;
        // Depth is ignored, so Range is a flat 2D radius.
        tDir.z = 0.0f;
        if (tDir.magnitude <= Range) {
          //iam in range!!!
          MemoryEntry tToModifie = null;
          foreach (MemoryEntry tMyMemory in Memory) {
            if (tMyMemory.Def.Compare(tNPC.MyCharacterDefinition)) {
              tToModifie = tMyMemory;
              break;
            }
          }

          if (tToModifie == null) {
            tToModifie = new MemoryEntry();
            // A new entry keeps the definition produced by GameController.CopyComponent, which
            // later Compare calls test against; it is then detached and disabled.
            tToModifie.Def = GameController.Get().CopyComponent(tNPC.MyCharacterDefinition);
            tToModifie.Def.DetachDefinitions();
            tToModifie.Def.enabled = false;
            Memory.Add(tToModifie);
          }

          // Refreshed on every in-range frame, so it holds where the character last stood in
          // range.
          tToModifie.LastThiefPosition = tNPC.transform.position;
        }
      }

      GameObject tCurrentThief = GameController.Get().Thief;

      if (tCurrentThief != null) {
        Vector3 tThiefDir = tCurrentThief.transform.position - gameObject.transform.position;
        tThiefDir.z = 0.0f;
        if (tThiefDir.magnitude <= Range) {
          //iam in range!!!
          MemoryEntry tToModifie = null;
          foreach (MemoryEntry tMyMemory in Memory) {
            // The thief goes through the same matching, so it lands in the same list as the NPCs.
            if (tMyMemory.Def.Compare(tCurrentThief.GetComponent<ThiefController>().MyCharacterDefinition)) {
              tToModifie = tMyMemory;
              break;
            }
          }

          if (tToModifie == null) {
            tToModifie = new MemoryEntry();
            tToModifie.Def = GameController.Get().CopyComponent(tCurrentThief.GetComponent<ThiefController>().MyCharacterDefinition);
            tToModifie.Def.DetachDefinitions();
            tToModifie.Def.enabled = false;
            Memory.Add(tToModifie);
          }

          tToModifie.LastThiefPosition = tCurrentThief.transform.position;
        }
      }


    }
	}
}
