/*
 * Drives a wandering NPC. Awake gives it a character look and greedily builds a looping route from
 * the GameController's waypoints, avoiding legs that cross stalls. Update then walks that loop
 * during the cook and thief phases, waiting at each stop for its WaitTime and sometimes speaking.
 * Stops are claimed through their CurrentNPC field, so an NPC only steps toward a stop that is
 * free or already its own. Movement works on a logical Position that the transform smoothly
 * follows, with a small random jitter added to each target.
 */
using UnityEngine;
using System.Collections.Generic;

public class NPCController : MonoBehaviour {
	public float MoveSpeed = 1.0f;
	/// <summary>
	/// Index into WayPoints of the stop last reached; -1 means none yet, so the first target is
	/// index 0.
	/// </summary>
	int CurrentWayPointID = -1;   
	public bool GenerateNewPathOnAwake = true;
	Vector3 BeginPosition;
  Vector3 Position;
   
  public int MinWayPointCount = 5;
  public int MaxWayPointCount = 10;

	/// <summary>
	/// The NPC's own route, visited in order and looping from the last entry back to the first.
	/// </summary>
	public List<WayPoint> WayPoints =  new List<WayPoint>();	


	int NextWayPointID;
	float CurrentWaitTime;


  [HideInInspector]
  public CharacterDefinition MyCharacterDefinition;
  public GameObject CharacterDefinitionPrefab;

  int WaypointsCount;

  float TimeToNewRandomDir = 1.0f;
  /// <summary>
  /// Jitter added to each movement target, re-rolled every 0.4 to 0.8 seconds in Update.
  /// </summary>
  Vector3 RandomDir;

  /// <summary>
  /// Countdown to an idle remark while waiting; at or below zero nothing is pending.
  /// </summary>
  float TimeToIdleTalk = -1.0f;

	// Use this for initialization
	void Awake () {	

    //Hide Sprite if available
    SpriteRenderer SpriteRend = GetComponent<SpriteRenderer>();
    if (SpriteRend) {
      SpriteRend.enabled = false;
    }

    Position = transform.position;
    BeginPosition = Position;

    if (CharacterDefinitionPrefab) {


      GameObject CharacterObject = Instantiate(CharacterDefinitionPrefab);
      MyCharacterDefinition = CharacterObject.GetComponent<CharacterDefinition>();
      // The definition is parented under the NPC at zero local offset so it moves with it.
      MyCharacterDefinition.transform.parent = transform;
      MyCharacterDefinition.transform.localPosition = Vector3.zero;
      MyCharacterDefinition.UpdateState();
      MyCharacterDefinition.IsNPC = true;
    }




    if (GenerateNewPathOnAwake) {
      WayPoints.Clear();

      // Integer Random.Range(-1,1) yields only -1 or 0, so this points left, down or diagonally,
      // or is zero when both are 0.
      Vector3 tRandomDir = new Vector3(Random.Range(-1,1), Random.Range(-1,1), 0.0f).normalized;
      // Max is exclusive, so the defaults give 5 to 9 stops.
      WaypointsCount = Random.Range(MinWayPointCount, MaxWayPointCount);
      int LoopSize = WaypointsCount;

      // Grows while the route is under half full and shrinks after, pushing the search point out
      // along tRandomDir and back; with 6 stops the offsets used are 0,1,2,3,2,1.
      int tRandomDirCounter = 0;
      bool hasToGotoStart = false;

      //find all closest waypoints
      for (int i=0; i < LoopSize && i < GameController.Get().WayPoints.Count * 2; i++) {
        WayPoint tClosestWaypoint = null;
        float tMinDist = 99999.0f;
        foreach (WayPoint tWayPoint in GameController.Get().WayPoints) {

          if (!tWayPoint) {
            continue;
          }


          //jede location kann nur einmal belegt werden
          if (WayPoints.Count <= 0 && tWayPoint.CurrentNPC != null) {
            continue;
          }




          // Distance is measured from a point shifted tRandomDirCounter steps along tRandomDir
          // from the NPC.
          Vector3 tDir = tWayPoint.transform.position - (transform.position + tRandomDir * tRandomDirCounter);
          float tDist = tDir.magnitude;

          // Once heading back, candidates are ranked by distance to the route's first stop
          // instead.
          if (hasToGotoStart && WayPoints.Count > 0) {
            Vector3 tDirStart = tWayPoint.transform.position - WayPoints[0].transform.position;
            tDist = tDirStart.magnitude;
          }


          if (tDist < tMinDist) {

            // Stops already on the route are skipped, except when heading back to the start.
            if (!hasToGotoStart && WayPoints.Contains(tWayPoint)) {
              continue;
            }


            //check if there is a stall between the points
            bool tTooCloseToStall = false;
            Vector2 tCurrentPosition = new Vector2(Position.x, Position.y);
            if (WayPoints.Count > 0) {
              tCurrentPosition = new Vector2(WayPoints[WayPoints.Count-1].transform.position.x, WayPoints[WayPoints.Count-1].transform.position.y);
              Vector2 tNewPosition = new Vector2(tWayPoint.transform.position.x, tWayPoint.transform.position.y);
              Vector2 tDirToNewPosition = tNewPosition - tCurrentPosition;
              // A closer candidate is rejected if the straight leg from the last route stop to it
              // crosses a collider tagged Stall.
              RaycastHit2D[] tHits = Physics2D.RaycastAll(tCurrentPosition, tDirToNewPosition.normalized, tDirToNewPosition.magnitude);
              tTooCloseToStall = false;
              foreach (RaycastHit2D tHit in tHits) {
                if (tHit.collider.gameObject.tag == "Stall") {
                  tTooCloseToStall = true;
                  break;
                }
              }
              if (tTooCloseToStall) {
                continue;
              }
            }


            tClosestWaypoint = tWayPoint;
            tMinDist = tDist;
          }
        }

        // If no candidate qualified this pass, nothing is added and the counter stays put.
        if (tClosestWaypoint) {
          if (WayPoints.Count < WaypointsCount * 0.5f) {             
            tRandomDirCounter++;
          } else {             
            tRandomDirCounter--;
          }
          WayPoints.Add(tClosestWaypoint);
        }


        // On the last pass, finding nothing switches later passes to aim for the start, and a
        // Stall blocking the leg from the last stop back to the first adds one more pass.
        if (i == LoopSize-1 && WayPoints.Count > 1) {
          if (!tClosestWaypoint) {             
            hasToGotoStart = true;
          }

          //check if there is a stall between the points
          Vector2 tCurrentPosition = new Vector2(Position.x, Position.y);
          if (WayPoints.Count > 0) {
            tCurrentPosition = new Vector2(WayPoints[WayPoints.Count-1].transform.position.x, WayPoints[WayPoints.Count-1].transform.position.y);
            Vector2 tNewPosition = new Vector2(WayPoints[0].transform.position.x, WayPoints[0].transform.position.y);
            Vector2 tDirToNewPosition = tNewPosition - tCurrentPosition;

            RaycastHit2D[] tHits = Physics2D.RaycastAll(tCurrentPosition, tDirToNewPosition.normalized, tDirToNewPosition.magnitude);
            foreach (RaycastHit2D tHit in tHits) {
              if (tHit.collider.gameObject.tag == "Stall") {
                LoopSize += 1;
                break;
              }
            }
          }
        }
      }
    }

    // The NPC starts on its first stop and claims it; BeginPosition is where Reset returns it.
    if (WayPoints.Count > 0) {
      transform.position = WayPoints[0].transform.position;
      Position = transform.position;
      BeginPosition = Position;
      WayPoints[0].CurrentNPC = this;
    }
	}

  void OnEnable() {
    // Registers with the GameController, whose NPCs list Sensor scans; OnDisable removes it.
    GameController.Get().NPCs.Add(this);
  }

  void OnDisable() {
    // Checks the GameController still exists before unregistering.
    if (GameController.Get()) {
      GameController.Get().NPCs.Remove(this);
    }
  }
	
	// Update is called once per frame
	void Update () {
    // NPCs freeze outside the cook and thief phases.
    if (GameController.Get().CurrentPhase != GAMEPHASE.COOKPHASE && GameController.Get().CurrentPhase != GAMEPHASE.THIEFPHASE) {
      return;
    }


		if (WayPoints.Count > 0) {
			WayPoint CurrentWay = null;
			if (CurrentWayPointID >= 0) {
				CurrentWay = WayPoints[CurrentWayPointID];
      }



			bool tMove = true;
			// While waiting, the NPC holds its current stop; once waiting ends it releases it so
			// others can take it.
			if (CurrentWaitTime > 0.0f) {
				CurrentWaitTime -= Time.deltaTime;
				tMove = false;
        if (CurrentWay && CurrentWay.CurrentNPC == null) {
          CurrentWay.CurrentNPC = this;
        }



        //speaking about the work the do
        if (TimeToIdleTalk > 0.0f) {
          TimeToIdleTalk -= Time.deltaTime;
          // Fires once as the countdown crosses zero, picking a random line from StopTexts.
          if (TimeToIdleTalk <= 0.0f) {

            GetComponent<Speech>().Speak(GameController.Get().StopTexts[Random.Range(0,GameController.Get().StopTexts.Length)]);
          }
        }


      } else {
        if (CurrentWay && CurrentWay.CurrentNPC == this) {
          CurrentWay.CurrentNPC = null;
        }
      }		


			if (tMove) {
				WayPoint NextWay = null;
				// After the last stop the target wraps to index 0, closing the loop.
				if (CurrentWayPointID + 1 < WayPoints.Count) {
					NextWayPointID = CurrentWayPointID + 1;
					NextWay = WayPoints[NextWayPointID];
				} else {
					NextWayPointID = 0;
					NextWay = WayPoints[NextWayPointID];
				}
				if (NextWay) {
          // Only advances when the next stop is free or already this NPC's, claiming it before
          // moving.
          if (NextWay.CurrentNPC == null || NextWay.CurrentNPC == this) {
            NextWay.CurrentNPC = this;
            float PrevDist = (Position - NextWay.transform.position - RandomDir).magnitude;
            Position += (((NextWay.transform.position + RandomDir) - Position).normalized) * MoveSpeed * Time.deltaTime;
            
            float CurrDist = (Position - NextWay.transform.position - RandomDir).magnitude;
            // Arrival is within 0.0001 or when the step overshot and distance grew; the NPC then
            // waits that stop's WaitTime and, with a 50% chance, schedules an idle remark.
            if (CurrDist < 0.0001f || PrevDist < CurrDist) {
              CurrentWayPointID = NextWayPointID;
              CurrentWaitTime = NextWay.WaitTime;

              if (Random.Range(0.0f,1.0f) >= 0.5f) {
                TimeToIdleTalk = GameController.Get().TimeToSpeakIdle;

              }
            }
          
          }				
				}
			}

    }

    // The transform eases toward Position, closing deltaTime*10 of the gap each frame, about a
    // sixth at 60 fps.
    transform.position = Vector3.Lerp(transform.position, Position, Time.deltaTime * 10.0f);


    TimeToNewRandomDir -= Time.deltaTime;
    if (TimeToNewRandomDir <= 0.0f) {
      TimeToNewRandomDir = 0.6f + Random.Range(-0.2f, 0.2f);
      // Each axis lies in -1 to 1 before scaling, so the jitter is at most 0.4 units per axis.
      RandomDir = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), 0.0f);
      RandomDir *= 0.4f;
    }


  }


  /// <summary>
  /// Returns to the starting stop with no stop reached and no wait pending, so the next Update
  /// heads for index 0.
  /// </summary>
  public void Reset() {
    transform.position = Position = BeginPosition;
    CurrentWayPointID = -1;
    NextWayPointID = 0;
    CurrentWaitTime = 0.0f;
  }
}
