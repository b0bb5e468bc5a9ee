/*
 * During the thief phase, keyboard axes move a 2D body, every physics step's position is recorded,
 * and E alters the character's looks at a nearby stall, which keeps a record of the change and the
 * phase time. During the cook phase, the recorded positions replay one per physics step,
 * footprints are dropped at spaced intervals and an idle line is spoken after pauses. Awake builds
 * the character definition child before Start fetches the body. Update and FixedUpdate read the
 * phase from GameController every call and branch on it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThiefController : MonoBehaviour
{
    /// <summary>
    /// Replay cursor into MoveMemory. It advances once per cook-phase FixedUpdate, the same rate at
    /// which positions were recorded.
    /// </summary>
    int MemoryIndex = 0;

    [HideInInspector]
    public CharacterDefinition MyCharacterDefinition;
    public GameObject CharacterDefinitionPrefab;
    public Rigidbody2D MyBody;
    bool WasFirstUpdate = false;

    public AudioSource FootSource;

    void Awake()
    {
        //Create the char defenition
        if (CharacterDefinitionPrefab)
        {
            // The instance is parented and centred on the thief so it moves with it, and
            // UpdateState runs before any Start.
            GameObject NewObject = Instantiate(CharacterDefinitionPrefab);
            MyCharacterDefinition = NewObject.GetComponent<CharacterDefinition>();
            MyCharacterDefinition.transform.parent = transform;
            MyCharacterDefinition.transform.localPosition = Vector3.zero;
            MyCharacterDefinition.UpdateState();
        }
    }

    private void Start()
    {
        MyBody = GetComponent<Rigidbody2D>();
    }

    #region Movement
    public float MoveSpeed = 1.0f;
    /// <summary>
    /// One entry per thief-phase FixedUpdate, even when standing still, so the replay keeps the
    /// thief's pauses.
    /// </summary>
    List<Vector3> MoveMemory = new List<Vector3>();
    public List<Vector3> FootPrints = new List<Vector3>();
    Vector3 LastFootPrintPos;
    public float FootPrintInterval = 0.2f;
    /// <summary>
    /// Countdown in seconds. Any replayed move resets it to TimeToSpeakIdle, so a line is spoken
    /// only after standing still that long. After it passes zero it stays there until the next
    /// move, giving one line per pause.
    /// </summary>
    float TimeToIdleTalk = 1.5f;

    private void FixedUpdate()
    {
        if (GameController.Get().CurrentPhase == GAMEPHASE.THIEFPHASE)
        {
            float x = Input.GetAxis("Horizontal");
            float y = Input.GetAxis("Vertical");
            Vector3 direction = new Vector3(x, y, 0);

            // With x=1 and y=1 the magnitude is about 1.414; dividing by sqrt(2) brings it to 1,
            // so diagonal movement is no faster.
            if(Mathf.Abs(x) > 0.15f && Mathf.Abs(y) > 0.15f)       //If more than 1 key press, use pythagoras for Legal speed
                direction /= Mathf.Sqrt(2);            //Pythagoras!

            // Play/stop walking sound.
            if((direction.magnitude > 0) != FootSource.isPlaying)
            {
                // Runs only when the sound state disagrees with whether there is any input, so the
                // sound toggles once per start or stop.
                if (!FootSource.isPlaying)
                    FootSource.Play();
                else
                    FootSource.Stop();
            }

            // Inside FixedUpdate, Time.deltaTime is the fixed step, so MoveSpeed is in units per
            // second.
            MyBody.MovePosition(transform.position + direction * MoveSpeed * Time.deltaTime);

            //Save Movement
            MoveMemory.Add(transform.position);

            //Flipping the model to see to a correct way 
            Vector3 characterScale = MyCharacterDefinition.transform.localScale;
            // With no horizontal input the last facing is kept. Positive x gives a negative
            // scale.x and negative x a positive one.
            if (x != 0)
            {
                if (x > 0)
                    characterScale.x = -Mathf.Abs(MyCharacterDefinition.transform.localScale.x);
                else if (x < 0)
                    characterScale.x = Mathf.Abs(MyCharacterDefinition.transform.localScale.x);
                MyCharacterDefinition.transform.localScale = characterScale;
            }
        }
        else if (GameController.Get().CurrentPhase == GAMEPHASE.COOKPHASE)
        {
            // Stop any walking sound.
            FootSource.Stop();

            // The body is teleported below, so the collider is switched off while replaying.
            GetComponent<Collider2D>().enabled = false;

            // Once the recording runs out, the thief stays at the last recorded position.
            if (MemoryIndex < MoveMemory.Count)
            {
                // Unity's Vector3 equality is approximate, so tiny drifts do not count as
                // movement.
                if (transform.position != MoveMemory[MemoryIndex])
                    TimeToIdleTalk = GameController.Get().TimeToSpeakIdle;

                transform.position = MoveMemory[MemoryIndex];
                MemoryIndex++;
            }

            //Save footprints
            Vector3 dif = LastFootPrintPos - transform.position;
            dif.z = 0;
            if (dif.magnitude > FootPrintInterval)
            {
                LastFootPrintPos = transform.position;
                FootPrints.Add(transform.position);
            }
            
            //Handle character talk
            if (TimeToIdleTalk > 0.0f)
            {
                TimeToIdleTalk -= Time.deltaTime;
                if (TimeToIdleTalk <= 0.0f)
                {
                    // The integer Random.Range excludes its upper bound, so any StopTexts index
                    // can be picked.
                    GetComponent<Speech>().Speak(GameController.Get().StopTexts[Random.Range(0, GameController.Get().StopTexts.Length)]);
                }
            }
        }
        else
        {
            // Stop any walking sound.
            FootSource.Stop();
        }
    }
    #endregion Movement

    #region Use Stall
    private void Update()
    {
        if (GameController.Get().CurrentPhase == GAMEPHASE.THIEFPHASE)
        {
            // GetKeyDown is true only in the frame the key is pressed, so it is read here and not
            // in FixedUpdate.
            if (MyCharacterDefinition && Input.GetKeyDown(KeyCode.E))
            {
                WayPoint Nearby = GetNearbyStall(true);

                // A used stall whose stamp is later than PhaseTimer can still be returned by the
                // search, so WasUsed is checked again.
                if (Nearby && !Nearby.WasUsed)
                {
                    if (MyCharacterDefinition && MyCharacterDefinition.CharacterAnimator)
                        MyCharacterDefinition.CharacterAnimator.SetTrigger("Question");
                    // Hats map to slot 0, barber to 1 and cloths to 2. Other stall types leave -1
                    // and change nothing.
                    int ChangeIndex = -1;
                    switch (Nearby.PointType)
                    {
                        case WayPoint.PointTypeEnum.StallWithHats:
                            ChangeIndex = 0;
                            break;

                        case WayPoint.PointTypeEnum.StallWithBarber:
                            ChangeIndex = 1;
                            break;

                        case WayPoint.PointTypeEnum.StallWithCloths:
                            ChangeIndex = 2;
                            break;

                        default:
                            break;
                    }
                    // Each slot can be changed only once, guarded by its WasVariationChange flag.
                    if(ChangeIndex >= 0 && !MyCharacterDefinition.Definitions[ChangeIndex].WasVariationChange)
                    {
                        //Change the variation and set it as used
                        Nearby.OldVarID = MyCharacterDefinition.Definitions[ChangeIndex].VariationID;
                        // OldVarID is read before this call and NewVarID after it, so the stall
                        // holds both ends of the change.
                        MyCharacterDefinition.ChangeVariation(MyCharacterDefinition.Definitions[ChangeIndex], -1);
                        MyCharacterDefinition.Definitions[ChangeIndex].WasVariationChange = true;
                        Nearby.NewVarID = MyCharacterDefinition.Definitions[ChangeIndex].VariationID;

                        //Remember I used a skill
                        Nearby.DefAfterUse = Nearby.CopyComponent<CharacterDefinition>(MyCharacterDefinition);
                        Nearby.DefAfterUse.DetachDefinitions();
                        Nearby.DefAfterUse.enabled = false;

                        Nearby.SetWasUsed(true);

                        //Remember when I used this stall
                        Nearby.UsedAtTimeSinceStartStamp = GameController.Get().PhaseTimer;

                        // Generate particle
                        Instantiate(GameController.Get().CoalEffect, transform.position, Quaternion.identity);
                        GetComponent<Speech>().Speak(
                            GameController.Get().ChangeClothesTexts[Random.Range(0, GameController.Get().ChangeClothesTexts.Length)]
                        );
                    }
                }
            }
        }

        WasFirstUpdate = true;
    }

    /// <summary>
    /// Returns the closest non-Default waypoint strictly inside QueryRange, or null if there is
    /// none. The 99999 start means QueryRange is the real bound. With onlyNotUsed, used points are
    /// skipped once PhaseTimer has reached their stamp.
    /// </summary>
    WayPoint GetNearbyStall(bool onlyNotUsed = false)
    {
        float CurrentLowestDistance = 99999.0f;
        WayPoint ClosestPoint = null;
        //Loop and find the closest point
        foreach (WayPoint point in GameController.Get().WayPoints)
        {
            if (point && point.PointType != WayPoint.PointTypeEnum.Default)
            {
                if (onlyNotUsed)
                {
                    if(point.WasUsed)
                    {
                        if (GameController.Get().PhaseTimer >= point.UsedAtTimeSinceStartStamp)
                            continue;
                    }
                }

                float distance = (point.transform.position - transform.position).magnitude;
                if (distance < CurrentLowestDistance && distance < QueryRange)
                {
                    CurrentLowestDistance = distance;
                    ClosestPoint = point;
                }
            }
        }

        return ClosestPoint;
    }
    #endregion Query Waypoint

    #region Query NPC
    public float QueryRange = 1.0f;
    /// <summary>
    /// Returns the closest NPC within QueryRange, inclusive, or null. On a tie the earlier NPC in
    /// the list wins, because later ones must be strictly closer.
    /// </summary>
    public GameObject GetNearbyNPC()
    {
        GameObject TalkTarget = null;
        float CurrentLowestDistance = 0.0f;
        List<NPCController> npcs = GameController.Get().NPCs;
        foreach (NPCController npc in npcs)
        {
            Vector3 dif = (npc.transform.position - transform.position);

            if (dif.magnitude <= QueryRange)
            {
                if (TalkTarget == null)
                {
                    CurrentLowestDistance = dif.magnitude;
                    TalkTarget = npc.gameObject;
                }
                else if (dif.magnitude < CurrentLowestDistance)
                {
                    TalkTarget = npc.gameObject;
                    CurrentLowestDistance = dif.magnitude;
                }
            }
        }

        return TalkTarget;
    }
    #endregion Query NPC
}
