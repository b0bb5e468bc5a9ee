using UnityEngine;

/// <summary>
/// Values are used by name in the code shown; inserting entries changes the underlying numbers if
/// any are stored.
/// </summary>
public enum GAMEPHASE
{
    INTRO,              //Explain what is the game
    THIEFPHASE,         //Check one NPC and change his looks
    PRETHIEFPHASE,      //If talk to other NPCS, come back and remember new look or just idle
    COOKPHASE,          //See what NPC was changed
    PRECOOKPHASE,       //If choose shit change to other NPC
    END,                //End game with score and congrats or making fun of him
    ENDANIMATION,       //Remember last steps of cook

    ENDCOOCKLOOSE,
    ENDCOOCKWIN1,
    ENDCOOCKWIN2,
    ENDCOOCKWIN3,
}
