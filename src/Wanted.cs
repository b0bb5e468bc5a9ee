/*
 * On use, disables its button and copies the thief's current variation IDs onto the remembered
 * definition slot by slot. It then plays the skill sound on the cook.
 */
using UnityEngine;
using UnityEngine.UI;

public class Wanted : MonoBehaviour
{
    public void Use()
    {
        GetComponent<Button>().interactable = false;
        ThiefController ThiefController = GameController.Get().Thief.GetComponent<ThiefController>();
        CharacterDefinition CharDef = GameController.Get().RememberedDefinition.GetComponent<CharacterDefinition>();

        // Slots are paired by position, so CharDef needs at least as many slots as the thief, in
        // the same order.
        int i = 0;
        foreach (var def in ThiefController.MyCharacterDefinition.Definitions)
        {
            if(def.VariationID != CharDef.Definitions[i].VariationID)
            {
                CharDef.ChangeVariation(CharDef.Definitions[i], def.VariationID);
            }
            i++;
        }

        //Cook heard something, the thief used a skill
        GameController.Get().Cook.GetComponent<AudioSource>().PlayOneShot(GameController.Get().UsedSkillSND);
    }
}
