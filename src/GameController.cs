/*
 * Runs the game as a scene-wide singleton with two timed turns, a thief turn and then a cook turn,
 * followed by an end sequence. Update advances a phase state machine each frame. The PRE phases do
 * one frame of setup, resetting NPCs and waypoints, zeroing PhaseTimer and spawning the turn's
 * prefab at a random waypoint, before switching to the turn itself. OnEndTurn moves a turn on,
 * either on timeout or when called with a result, and LateUpdate holds time at zero while a
 * tutorial object is shown. CharacterDefinition also reads PhaseTimer to stamp and replay
 * variation history.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GameController : MonoBehaviour
{
	static GameController Instance;
	
	public GAMEPHASE CurrentPhase = GAMEPHASE.INTRO;
	
	/// <summary>
	/// Seconds since the current phase or end-animation step began; it stops with timeScale 0 and
	/// is zeroed at each turn start, so stamps from the thief turn line up with the cook turn.
	/// </summary>
	public float PhaseTimer = 0;
	
	public GameObject BlackScreen;
	
	//Turn & Time
	public GameObject CookUI;
	public GameObject ThiefUI;
	public float TurnTime;
	/// <summary>
	/// Elapsed seconds of the running turn, compared with TurnTime and zeroed by OnEndTurn.
	/// </summary>
	float CurrentTurnTime;
	public Text TurnTimeText;
	public GameObject MainUI;

    public GameObject CookPrefab;
	public GameObject ThiefPrefab;
    
	[HideInInspector]
    public GameObject Cook;
	[HideInInspector]
    public GameObject Thief;
    public GameObject CookWinScreen;
    public GameObject CookFailScreen;
    public GameObject Portrait;
	
    public List<NPCController> NPCs = new List<NPCController>();
    public List<WayPoint> WayPoints = new List<WayPoint>();
	
	public GameObject RememberedDefinition;
	public GameObject DialoguePrefab;
	
	public float TimeToSpeakIdle = 1.5f;

    //Tutorials
    public GameObject ThiefIntroDialogue;
	public GameObject GeneralTutorial;
	public GameObject ThiefTutorial;
	public GameObject CockTutorial;

    public CameraController MainCameraController;
   	
	//
	//Dialogues
	//
	public string[] StopTexts;
	
	public string[] DunnoTexts;
	public string[] KnowTexts;
	public string[] ChangeClothesTexts;
	
	//Audio clips
	public AudioClip ThiefMusic;
	public AudioClip CookMusic;
	public AudioClip AccusationSND;
	public AudioClip AccusationWrongSND;
	public AudioClip AnswerPositiveSND;
	public AudioClip AnswerNegativeSND;
	public AudioClip ClothesChangeSND;
	public AudioClip CockQuestionSND;
	public AudioClip CockStepsSND;
	public AudioClip ThiefStepsSND;
	public AudioClip TimeEndSND;
	public AudioClip UsedSkillSND;
	public AudioClip UsedSkillFailSND;
	public AudioSource ClockSource;
	bool ClockSound;
	
	//Speechs when someone lose the game
	public string FailTimeSpeech;
	public string FailWrongSpeech;
	
	//Speechs when somoene win the game
	public string WinSpeech1;
	public string WinSpeech2;
	public string WinSpeech3;
	
	public GameObject CoalEffect;
	
	public Sprite[] Items;
	
	/// <summary>
	/// Chooses the ending in ENDANIMATION; true when OnEndTurn was called with success.
	/// </summary>
	bool Sucess = false;
	
	/// <summary>
	/// Finds the controller on first use and caches it; a destroyed instance compares equal to null
	/// in Unity, so it's searched for again, and null comes back if none exists.
	/// </summary>
	static public GameController Get()
	{
		if(Instance == null)
		{
			Instance = GameObject.FindObjectOfType<GameController>();
		}
		
		return Instance;
	}
    
	/// <summary>
	/// The game opens paused behind the black screen; time only resumes in PRETHIEFPHASE.
	/// </summary>
	void Awake()
	{
		StopTime();
		BlackScreen.SetActive(true);
	}
	
	// Use this for initialization
	void Start () 
	{
		CurrentTurnTime = 0;
	}
	
	public void SetGameSpeed(float speed)
	{
		Time.timeScale = speed;
	}
	
	public void StopTime()
	{
		SetGameSpeed(0);
	}
	
	public void ResumeTime()
	{
		SetGameSpeed(1);
	}
	
	public void ResetNPCs()
	{
		foreach(NPCController NPC in NPCs)
		{
			if(NPC)
			{
				NPC.Reset();
			}
		}
	}
	
	public void ResetWayPoints()
	{
		foreach(WayPoint point in WayPoints)
		{
			if(point)
			{
				point.Reset();
			}
		}
	}
	
	//This function is responsible for reseting all the NPCs and waypoints
	public void ResetScene()
	{
		ResetNPCs();
		ResetWayPoints();
	}
	
	bool WasFirstUpdate = false;
	
	
	// Update is called once per frame
	void Update()
	{
		if(WasFirstUpdate)
		{
			PhaseTimer += Time.deltaTime;
			
			switch (CurrentPhase)
			{
				case GAMEPHASE.INTRO:
					{
						// Starts the fade only if not already fading, hides both turn UIs and
						// starts the thief music; time stays stopped until PRETHIEFPHASE runs next
						// frame.
						if(BlackScreen.GetComponent<RawImageFader>() && !BlackScreen.GetComponent<RawImageFader>().doFadeOut)
						{
							BlackScreen.SetActive(true);
							BlackScreen.GetComponent<RawImageFader>().doFadeOut = true;
						}
					
						CurrentPhase = GAMEPHASE.PRETHIEFPHASE;
						
						StopTime();
						
						//UIs to hide
						CookUI.SetActive(false);
					   	ThiefUI.SetActive(false);
					   	
						GetComponent<AudioSource>().clip = ThiefMusic;
						GetComponent<AudioSource>().Play();
					}
					break;
				case GAMEPHASE.COOKPHASE:
					{
						MainCameraController.TargetPosition = new Vector3(Cook.transform.position.x, Cook.transform.position.y, Camera.main.gameObject.transform.position.z);
						CurrentTurnTime += Time.deltaTime;
						if(CurrentTurnTime >= TurnTime)
						{
							OnEndTurn();
						}
						
						// Countdown starts once 10 seconds or less remain, e.g. at 50 elapsed
						// seconds of a 60-second turn.
						if((TurnTime - CurrentTurnTime) <= 10 && !ClockSound)
						{
							ClockSound = true;
							ClockSource.loop = true;
							ClockSource.clip = TimeEndSND;
							ClockSource.Play();
						}
						
					}
					break;
				
				case GAMEPHASE.THIEFPHASE:
					{
						MainCameraController.TargetPosition = new Vector3(Thief.transform.position.x, Thief.transform.position.y, Camera.main.gameObject.transform.position.z);
						CurrentTurnTime += Time.deltaTime;
						
						// From three seconds before the end, the black screen is active with
						// doFadeOut cleared each frame, ahead of the switch to the cook.
						if(CurrentTurnTime >= TurnTime-3 )
						{
							BlackScreen.SetActive(true);
							if(BlackScreen.GetComponent<RawImageFader>())
							{
								BlackScreen.GetComponent<RawImageFader>().doFadeOut = false;
							}
						}
						
						if(CurrentTurnTime >= TurnTime)
						{
							OnEndTurn();
						}
						
						if((TurnTime - CurrentTurnTime) <= 10 && !ClockSound)
						{
							ClockSound = true;
							ClockSource.loop = true;
							ClockSource.clip = TimeEndSND;
							ClockSource.Play();
						}
					}
					break;
				
				//Change to Cook turn
				case GAMEPHASE.PRECOOKPHASE:
					{
						BlackScreen.SetActive(true);
						if(BlackScreen.GetComponent<RawImageFader>())
						{
							BlackScreen.GetComponent<RawImageFader>().doFadeOut = true;
						}
					
						CurrentPhase = GAMEPHASE.COOKPHASE;
						ResumeTime();
						
						ResetScene();
						
						// Zeroing PhaseTimer makes the cook turn replay the thief turn's history
						// stamps from the start.
						PhaseTimer = 0;
						
						CookUI.SetActive(true);
						
						Cook = Instantiate(CookPrefab);
						
						//Cook start point
						MainCameraController.TargetPosition = new Vector3(Cook.transform.position.x, Cook.transform.position.y, Camera.main.gameObject.transform.position.z);
						
						// WayPoints must not be empty; the start point is drawn at random, so it
						// may differ from the thief's.
						GameObject point = WayPoints[Random.Range(0, WayPoints.Count)].gameObject;
						Cook.transform.position = point.transform.position;
						
						RememberedDefinition.SetActive(true);
						
						GameController.Get().DoTheSpeech("Dej mie moje kluski! Kaj ten kradziok citnoł…?", Cook.gameObject);
					}
					break;
					
				case GAMEPHASE.PRETHIEFPHASE:
					{
						// The camera targets the previous thief only if one exists; on the first
						// turn it is still null.
						if(Thief != null)
						{
							MainCameraController.TargetPosition = new Vector3(Thief.transform.position.x, Thief.transform.position.y, Camera.main.gameObject.transform.position.z);
						}
						
						if(BlackScreen.GetComponent<RawImageFader>())
						{
							BlackScreen.GetComponent<RawImageFader>().doFadeOut = true;
						}
						
						CurrentPhase = GAMEPHASE.THIEFPHASE;
						ResumeTime();
						
						ResetScene();
						
						PhaseTimer = 0;
						ThiefUI.SetActive(true);
						
						Thief = Instantiate(ThiefPrefab);
						
						GameObject point = WayPoints[Random.Range(0, WayPoints.Count)].gameObject;
						Thief.transform.position = point.transform.position;
						
						// The thief's CharacterDefinition object is cloned to become the portrait
						// shown in the cook turn: its renderers move to the Over sorting layer, it
						// stops recording history, and its own Update is switched off.
						RememberedDefinition = Instantiate(Thief.GetComponent<ThiefController>().MyCharacterDefinition.gameObject);
						CharacterDefinition ghostDef = RememberedDefinition.GetComponent<CharacterDefinition>();
						if(ghostDef.CharacterModel)
						{
							SpriteRenderer[] m_Renderers = ghostDef.CharacterModel.GetComponentsInChildren<SpriteRenderer>(true);
							foreach(SpriteRenderer ren in m_Renderers)
							{
								ren.sortingLayerName = "Over";
							}
							
							Vector3 scale = ghostDef.transform.localScale;
							scale.x = Mathf.Abs(scale.x);
							ghostDef.transform.localScale = scale;
							
						}
						
						ghostDef.transform.localScale = Vector3.one;
						
						ghostDef.RegisterHistory = false;
						ghostDef.IsInUI = true;
						ghostDef.enabled = false;
						
						RememberedDefinition.SetActive(false);
						RememberedDefinition.transform.parent = Portrait.transform;
						RememberedDefinition.transform.localScale = new Vector3(1, 1, 1);
						ghostDef.CharacterModel.transform.localScale *= 85;
						
						// Adding the Canvas gives the object the RectTransform the casts below
						// need; it's then anchored by its bottom-left corner at 54 by 78 from the
						// portrait's bottom-left.
						RememberedDefinition.AddComponent<Canvas>();
						((RectTransform)RememberedDefinition.transform).anchorMin = new Vector2(0, 0f);
						((RectTransform)RememberedDefinition.transform).anchorMax = new Vector2(0, 0f);
						((RectTransform)RememberedDefinition.transform).pivot = new Vector2(0, 0f);
						((RectTransform)RememberedDefinition.transform).anchoredPosition = new Vector2(54, 78f);
						
						// Called directly because a disabled component never runs Start; with
						// IsInUI set it converts the clone's renderers into Images and reapplies
						// every variation.
						ghostDef.UpdateState();
					}
					break;
				
				case GAMEPHASE.END:
					{
						if(Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Escape))
						{
							Application.LoadLevel(Application.loadedLevel);
						}
						
						if(ThiefIntroDialogue)
						{
							ThiefIntroDialogue.SetActive(true);
						}
					}
					break;
				
				case GAMEPHASE.ENDANIMATION:
					// After 1.5 seconds, an item sprite appears above the questioned character on
					// the Over layer at order 1000. On success it shows Items[0], otherwise a
					// random one from index 1 up to Length-1, so Items needs at least two entries.
					if(PhaseTimer > 1.5f)
					{
						PhaseTimer = 0;
						
						GameObject CoalSprite = new GameObject();
						SpriteRenderer spr = CoalSprite.AddComponent<SpriteRenderer>();
						spr.sortingLayerName = "Over";
						spr.sortingOrder = 1000;
						
						CoalSprite.transform.position = Cook.GetComponent<CockController>().QuestionedGuy.transform.position + new Vector3(0,0.8f,-3);
						CoalSprite.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
						
						if(Sucess)
						{
							spr.sprite = Items[0];
							CurrentPhase = GAMEPHASE.ENDCOOCKWIN1;
							
							//UIs
							CookWinScreen.SetActive(true);
							
							Cook.GetComponent<Speech>().Speak(WinSpeech1);
						}
						else
						{	
							spr.sprite = Items[Random.Range(1, Items.Length)];
							CurrentPhase = GAMEPHASE.END;
							
							//UIs
							CookFailScreen.SetActive(true);
							
							Cook.GetComponent<Speech>().Speak(FailWrongSpeech);
						}
						
					}
				break;
			
				case GAMEPHASE.ENDCOOCKWIN1:
					// Win sequence: the thief speaks WinSpeech2 1.5 seconds after the cook's line
					// and WinSpeech3 5 seconds later, then END waits for input.
					if(PhaseTimer > 1.5f)
					{
						Thief.GetComponent<Speech>().Speak(WinSpeech2);
						PhaseTimer = 0;
						CurrentPhase = GAMEPHASE.ENDCOOCKWIN2;
					}
				break;
				
				case GAMEPHASE.ENDCOOCKWIN2:
					if(PhaseTimer > 5.0f)
					{
						Thief.GetComponent<Speech>().Speak(WinSpeech3);
						PhaseTimer = 0;
						CurrentPhase = GAMEPHASE.END;
					}
				break;
			}
			
			// Remaining time truncated to whole seconds, e.g. 12.7 shows 12; it's refreshed in
			// every phase after the first frame.
			TurnTimeText.text = ((int)(TurnTime - CurrentTurnTime)).ToString();
		}
		
		WasFirstUpdate = true;
	}

    void LateUpdate()
	{
		switch(CurrentPhase)
		{
			case GAMEPHASE.INTRO:
			{
			
			}
			break;
			case GAMEPHASE.COOKPHASE:
			{
				// Because any existing inactive tutorial is activated again, a tutorial stops
				// holding the turn only once its object is destroyed; until then time stays at
				// zero.
				if(CockTutorial)
				{
					if (!CockTutorial.activeInHierarchy)
					{
						CockTutorial.SetActive(true);
						StopTime();
					}
				}
				
				if(CockTutorial && CockTutorial.activeInHierarchy)
					break;
				
				if(Time.timeScale <= 0)
				{
					ResumeTime();
				}
			}
			break;
			case GAMEPHASE.THIEFPHASE:
			{
				// The thief turn shows GeneralTutorial first and ThiefTutorial only after it is
				// gone; time resumes when neither blocks.
				if(GeneralTutorial)
				{
					if(!GeneralTutorial.activeInHierarchy)
					{
						StopTime();
						GeneralTutorial.SetActive(true);
					}
				}
								
				if(GeneralTutorial && GeneralTutorial.activeInHierarchy)
					break;
				
				if(ThiefTutorial)
				{
					if(!ThiefTutorial.activeInHierarchy)
					{
						ThiefTutorial.SetActive(true);
						StopTime();
					}
				}
				
				if(ThiefTutorial && ThiefTutorial.activeInHierarchy)
					break;
				
				if(Time.timeScale <= 0)
				{
					ResumeTime();
					
				}
				
				
			}
			break;
			case GAMEPHASE.PRECOOKPHASE:
			{
				
			}
			break;
			case GAMEPHASE.PRETHIEFPHASE:
			{
				
			}
			break;
		}
	}
	 

    //Function for pass to the next turns
	public void OnEndTurn(bool success = false)
	{
		// Resets NPCs and waypoints and stops the countdown for any phase; phases other than the
		// two turns change nothing else.
		ResetScene();
		
		if(ClockSource)
		{
			ClockSound = false;
			ClockSource.Stop();
		}
		
		switch (CurrentPhase)
        {
			case GAMEPHASE.COOKPHASE:
			{
				//If Cook wins
				if(success)
				{
					//UIs
					CookWinScreen.SetActive(true);
					// A successful result goes to ENDANIMATION with Sucess set; the item sprite
					// appears 1.5 seconds later.
					CurrentPhase = GAMEPHASE.ENDANIMATION;
					
					Animator questionedanim = Cook.GetComponent<CockController>().QuestionedGuy.GetComponentInChildren<Animator>();
					questionedanim.SetTrigger("Item");
					
					PhaseTimer = 0;
					Sucess = true;
				}
				//If Cook lose and time ends
				else if(CurrentTurnTime >= TurnTime)
				{
					//UIs
					CookFailScreen.SetActive(true);
					
					// Timeout is told apart from a wrong result by CurrentTurnTime, which Update
					// has just pushed to TurnTime or beyond.
					Cook.GetComponent<Speech>().Speak(FailTimeSpeech);
					
					CurrentPhase = GAMEPHASE.END;
				}
				else
				//If cook lose and used a wrong skill he is a fail
				{
					CurrentPhase = GAMEPHASE.ENDANIMATION;
					
					Animator questionedanim = Cook.GetComponent<CockController>().QuestionedGuy.GetComponentInChildren<Animator>();
					questionedanim.SetBool("Item", true);
					
					PhaseTimer = 0;
					Sucess = false;
				}
				
				
			}
			break;
                
			//From thief to cook
			case GAMEPHASE.THIEFPHASE:
				// Only queues the cook turn: time stops here and the PRECOOKPHASE setup runs on
				// the next Update, which still runs with timeScale 0.
				CurrentPhase = GAMEPHASE.PRECOOKPHASE;
				
				//UIs
				ThiefUI.SetActive(false);
				
				GetComponent<AudioSource>().clip = CookMusic;
				GetComponent<AudioSource>().Play();
				
				BlackScreen.SetActive(true);
				
				if(BlackScreen.GetComponent<RawImageFader>())
				{
					BlackScreen.GetComponent<RawImageFader>().doFadeOut = false;
				}
				
				StopTime();
				break;
		}
		
		CurrentTurnTime = 0;
	}

    /// <summary>
    /// Adds a component of the original's runtime type to this controller's own GameObject and
    /// copies every public field by reflection; properties and non-public fields aren't copied, and
    /// lists end up shared with the original.
    /// </summary>
    public T CopyComponent<T>(T original) where T : Component
    {
        System.Type type = original.GetType();
        Component copy = gameObject.AddComponent(type);
        var fields = type.GetFields();
        foreach (var field in fields)
        {
            field.SetValue(copy, field.GetValue(original));
        }
        return copy as T;
    }
	
	public GameObject DoTheSpeech(string text, GameObject speaker)
	{
		// The clone is placed beside the template under the same parent and given text, a
		// KillAfterTime with Time 5, and a FollowObject on the speaker 0.2 above it.
		GameObject dialObj = Instantiate(DialoguePrefab);
		dialObj.SetActive(true);
		dialObj.transform.SetParent(DialoguePrefab.transform.parent);
		
		Text t = dialObj.GetComponentInChildren<Text>();
		
		t.text = text;
		
		KillAfterTime kat = dialObj.AddComponent<KillAfterTime>();
		kat.Time = 5f;
		
		FollowObject follow = dialObj.AddComponent<FollowObject>();
		follow.Target = speaker;
		follow.Offset = new Vector3(0, 0.2f, 0);

        return dialObj;
    }
}
