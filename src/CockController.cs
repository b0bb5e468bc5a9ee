/*
 * Drives the player-controlled searcher during the cook phase and stays idle otherwise. Update
 * reads the movement axes to move the Rigidbody2D, toggles footstep audio and flips the character;
 * Q accuses the nearest person and calls GameController.OnEndTurn with whether it was the thief; E
 * first checks a nearby used stall, which updates the remembered definition, and otherwise
 * questions the nearest person, whose matching memory places a target marker. An arrow beside the
 * character then points at that marker.
 */
using UnityEngine;

public class CockController : MonoBehaviour
{
    public float MoveSpeed = 1f;
    public float QueryRange = 1f;
    [HideInInspector]
    public CharacterDefinition MyCharacterDefinition;
    public GameObject CharacterDefinitionPrefab;
    public GameObject QuestionPrefab;
    [HideInInspector]
    public GameObject TargetPoint;
    [HideInInspector]
    public GameObject TargetArrow;
    public GameObject TargetPointPrefab;
    public GameObject TargetArrowPrefab;
    public Rigidbody2D MyBody;
    public AudioSource FootSource;
    /// <summary>
    /// Assigned only when a Q accusation finds someone.
    /// </summary>
    public GameObject QuestionedGuy;

    private void Awake()
    {
        if (this.CharacterDefinitionPrefab)
        {
            GameObject obj = Object.Instantiate<GameObject>(this.CharacterDefinitionPrefab);
            MyCharacterDefinition = obj.GetComponent<CharacterDefinition>();
            // Parented at the local origin so the visuals move and flip with this object.
            MyCharacterDefinition.transform.parent = base.transform;
            MyCharacterDefinition.transform.localPosition = Vector3.zero;
            MyCharacterDefinition.UpdateState();
        }
    }

    private void Start()
    {
        // Replaces any inspector value with this object's own Rigidbody2D.
        this.MyBody = base.GetComponent<Rigidbody2D>();
    }

    private void Update()
    {
        if (GameController.Get().CurrentPhase != GAMEPHASE.COOKPHASE)
        {
            // Stops footsteps left playing when the phase ends; no input is read outside the cook
            // phase.
            FootSource.Stop();
            return;
        }
        var x = Input.GetAxis("Horizontal");
        var y = Input.GetAxis("Vertical");
        var move = new Vector3(x, y, 0f);
        // Scales diagonal input to keep speed even: (1, 1) has length 1.414, and divided by √2 it
        // becomes 1.
        if (Mathf.Abs(x) > 0.15f && Mathf.Abs(y) > 0.15f)
        {
            move /= Mathf.Sqrt(2f);
        }
        // Toggles only on a change of state so the clip isn't restarted each frame; any nonzero
        // axis value counts as moving.
        if ((move.magnitude > 0f) != FootSource.isPlaying)
        {
            if (FootSource.isPlaying)
            {
                FootSource.Stop();
            }
            else
            {
                FootSource.Play();
            }
        }
        // Writes the transform directly and passes the same point to MovePosition.
        this.MyBody.MovePosition(base.transform.position = base.transform.position + move * this.MoveSpeed * Time.deltaTime);
        var localScale = MyCharacterDefinition.transform.localScale;
        // Moving right gives a negative x scale, moving left a positive one; with no horizontal
        // input the last facing stays.
        if (x != 0f)
        {
            if (x > 0f)
            {
                localScale.x = -Mathf.Abs(MyCharacterDefinition.transform.localScale.x);
            }
            else if (x < 0f)
            {
                localScale.x = Mathf.Abs(MyCharacterDefinition.transform.localScale.x);
            }
            MyCharacterDefinition.transform.localScale = localScale;
        }
        if (Input.GetKeyDown(KeyCode.Q))
        {
            var nearbyPerson = this.GetNearbyPerson();
            if (nearbyPerson != null)
            {
                QuestionedGuy = nearbyPerson;
                // Accusing the thief passes true to OnEndTurn, anyone else false.
                if (nearbyPerson.GetComponent<ThiefController>() != null)
                {
                    GameController.Get().OnEndTurn(true);
                    base.GetComponent<AudioSource>().PlayOneShot(GameController.Get().AccusationSND);
                }
                else
                {
                    GameController.Get().OnEndTurn(false);
                    base.GetComponent<AudioSource>().PlayOneShot(GameController.Get().AccusationWrongSND);
                }
            }
        }
        if (Input.GetKeyDown(KeyCode.E))
        {
            // If the remembered object has no CharacterDefinition this is null, and only people
            // are questioned.
            var rememberedDefinition = GameController.Get().RememberedDefinition.GetComponent<CharacterDefinition>();
            var handled = false;
            if (rememberedDefinition)
            {
                // A qualifying stall takes priority: it consumes the E press even when no
                // variation is copied, and nobody is questioned.
                var nearbyStall = this.GetNearbyStall(true, true);
                if (nearbyStall)
                {
                    if (nearbyStall.PointType != WayPoint.PointTypeEnum.Default && nearbyStall.DefAfterUse)
                    {
                        var index = 0;
                        foreach (var element in rememberedDefinition.Definitions)
                        {
                            // Pairs entries by position, so DefAfterUse needs at least as many
                            // Definitions as the remembered definition.
                            rememberedDefinition.ChangeVariation(element, nearbyStall.DefAfterUse.Definitions[index].VariationID);
                            index++;
                        }
                    }
                    handled = true;
                    // Marking it queried makes GetNearbyStall skip it on later presses.
                    nearbyStall.SetWasQuery(true);
                }
            }
            if (!handled)
            {
                var person = this.GetNearbyPerson();
                if (person != null)
                {
                    if (person.GetComponent<ThiefController>())
                    {
                        // The thief always answers negatively.
                        person.GetComponent<Speech>().Speak(GameController.Get().DunnoTexts[Random.Range(0, GameController.Get().DunnoTexts.Length)]);
                        base.GetComponent<AudioSource>().PlayOneShot(GameController.Get().AnswerNegativeSND);
                    }
                    else
                    {
                        var npc = person.GetComponent<NPCController>();
                        var sensor = person.GetComponent<Sensor>();
                        // A person without a Sensor gives no answer.
                        if (sensor)
                        {
                            var known = false;
                            foreach (var memory in sensor.Memory)
                            {
                                if (!memory.Def.Compare(rememberedDefinition))
                                {
                                    continue;
                                }

                                known = true;
                                // The first memory whose definition matches wins; its last thief
                                // position becomes the marker.
                                this.SetTarget(memory.LastThiefPosition);
                                person.GetComponent<Speech>().Speak(GameController.Get().KnowTexts[Random.Range(0, GameController.Get().KnowTexts.Length)]);
                                base.GetComponent<AudioSource>().PlayOneShot(GameController.Get().AnswerPositiveSND);
                                // Pointing plays only when the NPC, its definition and its
                                // animator are all present.
                                if (npc && npc.MyCharacterDefinition && npc.MyCharacterDefinition.CharacterAnimator)
                                {
                                    npc.MyCharacterDefinition.CharacterAnimator.SetTrigger("Point");
                                }
                                break;
                            }
                            if (!known)
                            {
                                person.GetComponent<Speech>().Speak(GameController.Get().DunnoTexts[Random.Range(0, GameController.Get().DunnoTexts.Length)]);
                                base.GetComponent<AudioSource>().PlayOneShot(GameController.Get().AnswerNegativeSND);
                            }
                        }
                    }
                }
            }
        }
        if (TargetPoint != null)
        {
            var direction = this.TargetPoint.transform.position - base.transform.position;
            direction.Normalize();
            // Rotates the arrow's up axis onto the direction and places it 0.2 units from the
            // character toward the marker.
            this.TargetArrow.transform.rotation = Quaternion.FromToRotation(new Vector3(0f, 1f, 0f), direction);
            direction *= 0.2f;
            this.TargetArrow.transform.position = base.transform.position + direction;
        }
    }
    /// <summary>
    /// Returns the closest NPC within QueryRange, inclusive, or null; on equal distances the
    /// earlier one in the list stays.
    /// </summary>
    private GameObject GetNearbyNPC()
    {
        GameObject nearest = null;
        float nearestDistance = 0f;
        foreach (var current in GameController.Get().NPCs)
        {
            var offset = current.transform.position - base.transform.position;
            if (offset.magnitude <= this.QueryRange)
            {
                if (!nearest)
                {
                    nearestDistance = offset.magnitude;
                    nearest = current.gameObject;
                }
                else
                {
                    if (offset.magnitude < nearestDistance)
                    {
                        nearest = current.gameObject;
                        nearestDistance = offset.magnitude;
                    }
                }
            }
        }
        return nearest;
    }
    /// <summary>
    /// Nearest stall inside QueryRange; plain walk points are always skipped.
    /// </summary>
    private WayPoint GetNearbyStall(bool onlyUsed = true, bool onlyNotQueried = true)
    {
        // Starting value; a stall is accepted only when its distance is below both this and
        // QueryRange.
        var nearestDistance = 99999f;
        WayPoint result = null;
        foreach (var current in GameController.Get().WayPoints)
        {
            if (!current || current.PointType == WayPoint.PointTypeEnum.Default)
            {
                continue;
            }

            // With onlyUsed, skips stalls never used or whose use stamp exceeds the current
            // PhaseTimer, e.g. a stamp of 30 while the timer reads 20.
            if (onlyUsed && (!current.WasUsed || GameController.Get().PhaseTimer < current.UsedAtTimeSinceStartStamp))
            {
                continue;
            }

            if (onlyNotQueried && current.WasQuery)
            {
                continue;
            }

            var distance = (current.transform.position - base.transform.position).magnitude;
            // Strict comparison: a stall exactly at QueryRange is excluded, unlike NPCs in
            // GetNearbyNPC.
            if (!(distance < nearestDistance) || !(distance < this.QueryRange))
            {
                continue;
            }

            nearestDistance = distance;
            result = current;
        }
        return result;
    }
    /// <summary>
    /// Chooses between the nearest NPC and the thief: the thief wins only when within QueryRange
    /// and strictly closer, e.g. thief at 0.5 and NPC at 0.8 returns the thief; a tie returns the
    /// NPC.
    /// </summary>
    private GameObject GetNearbyPerson()
    {
        GameObject result;
        var nearbyNPC = this.GetNearbyNPC();
        if (nearbyNPC == null)
        {
            if (GameController.Get().Thief != null)
            {
                var toThief = GameController.Get().Thief.transform.position - base.transform.position;
                result = (toThief.magnitude > this.QueryRange ? null : GameController.Get().Thief);
            }
            else
            {
                result = null;
            }
        }
        else if (GameController.Get().Thief != null)
        {
            var toThief = GameController.Get().Thief.transform.position - base.transform.position;
            if (toThief.magnitude <= this.QueryRange)
            {
                var toNPC = nearbyNPC.gameObject.transform.position - base.transform.position;
                result = (toThief.magnitude < toNPC.magnitude ? GameController.Get().Thief : nearbyNPC);
            }
            else
            {
                result = nearbyNPC;
            }
        }
        else
        {
            result = nearbyNPC;
        }
        return result;
    }
    /// <summary>
    /// Reuses existing markers and creates each only once; Update positions and rotates the arrow.
    /// </summary>
    public void SetTarget(Vector3 target)
    {
        if (this.TargetPoint == null)
        {
            this.TargetPoint = Object.Instantiate<GameObject>(this.TargetPointPrefab);
        }
        this.TargetPoint.transform.position = target;
        if (this.TargetArrow == null)
        {
            this.TargetArrow = Object.Instantiate<GameObject>(this.TargetArrowPrefab);
        }
    }
}
