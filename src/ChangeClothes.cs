/*
 * Button action that gives the thief a random clothing variation: it disables the button, applies
 * a randomly picked definition, plays the change and skill sounds, spawns CoalEffect at the thief
 * and has the thief say a random line.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeClothes : MonoBehaviour
{
    public void Use()
    {
        base.GetComponent<Button>().interactable = false;
        ThiefController thief = GameController.Get().Thief.GetComponent<ThiefController>();
        int count = thief.MyCharacterDefinition.Definitions[0].SwapDatas[0].SpritesToSwap.Count;
        // The int overload of Random.Range excludes the upper bound, so any definition, the
        // current one included, can be picked.
        int index = Random.Range(0, thief.MyCharacterDefinition.Definitions.Count);
        thief.MyCharacterDefinition.ChangeVariation(thief.MyCharacterDefinition.Definitions[index], -1);
        thief.GetComponent<AudioSource>().PlayOneShot(GameController.Get().ClothesChangeSND);
        thief.GetComponent<AudioSource>().PlayOneShot(GameController.Get().UsedSkillSND);
        Object.Instantiate<GameObject>(GameController.Get().CoalEffect, thief.transform.position, Quaternion.identity);
        thief.GetComponent<Speech>().Speak(GameController.Get().ChangeClothesTexts[Random.Range(0, GameController.Get().ChangeClothesTexts.Length)]);
    }
}
