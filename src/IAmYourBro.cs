/*
 * Spends a one-use UI skill. It disables its button and asks the thief for a nearby NPC. If one is
 * found, the NPC's character look is rewritten to match the thief's, a sound plays and CoalEffect
 * spawns at both positions; otherwise only the fail sound plays.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAmYourBro : MonoBehaviour {
  public void Use() {
    GetComponent<Button>().interactable = false;
    ThiefController tThief = GameController.Get().Thief.GetComponent<ThiefController>();

    //get closest NPC
    GameObject tClosestObject = tThief.GetNearbyNPC();

    if (tClosestObject) {
      NPCController tNPC = tClosestObject.GetComponent<NPCController>();

      CharacterDefinition tCopiedThiefDef = tNPC.MyCharacterDefinition;
      // Definitions are paired by index, so the thief's Definitions list needs at least as many
      // entries as the NPC's.
      int i = 0;
      foreach (CharacterDefinition.ElementDefinition tElementdef in tCopiedThiefDef.Definitions) {
        tCopiedThiefDef.ChangeVariation(tElementdef, tThief.MyCharacterDefinition.Definitions[i].VariationID);
        i++;
      }

      GameController.Get().Thief.GetComponent<AudioSource>().PlayOneShot(GameController.Get().UsedSkillSND);
      Instantiate(GameController.Get().CoalEffect, tThief.transform.position, Quaternion.identity);
      Instantiate(GameController.Get().CoalEffect, tNPC.transform.position, Quaternion.identity);
    } else {
      GameController.Get().Thief.GetComponent<AudioSource>().PlayOneShot(GameController.Get().UsedSkillFailSND);
    }
  }
}
