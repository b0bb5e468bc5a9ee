/*
 * Builds a layered sprite character and tracks its look over time. A model prefab is instantiated
 * under this object, and each element of Definitions holds one sprite index that ChangeVariation
 * writes into named child SpriteRenderers, or into UI Images when IsInUI is set. UpdateState turns
 * the renderers into Images for UI use and reapplies every element's index. During the thief
 * phase, Update records a timestamped snapshot of all indices whenever one changes. During the
 * cook phase it replays the latest snapshot reached, and it drives facing and the Idle/Walk
 * animator flags from movement.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CharacterDefinition : MonoBehaviour {
	
	/// <summary>
	/// Ties one named child of the model to a list of sprites indexed by variation ID; the renderer
	/// and image found under that name are cached here on first use.
	/// </summary>
	[System.Serializable]
	public class SwapData
	{
		public string TargetObjectName = string.Empty;
		
		[HideInInspector]
		public SpriteRenderer TargetSpriteRenderer;
		
		[HideInInspector]
		public Image TargetImage;
		
		public List<Sprite> SpritesToSwap = new List<Sprite>();
	}
	
	[System.Serializable]
	public class ElementDefinition
	{
		/// <summary>
		/// Index currently applied to every SwapData of this element; -1 means none yet, and
		/// passing a negative ID to ChangeVariation makes it pick one at random.
		/// </summary>
		public int VariationID = -1;
		public bool WasVariationChange = false;
		public List<SwapData> SwapDatas = new List<SwapData>();
	}
	
	[System.Serializable]
	public class HistoryData
	{
		public float TimeSinceStartStamp;
		
		public List<int> VariationIDs = new List<int>();
	}
	
    [HideInInspector]
    public GameObject CharacterModel;
    [HideInInspector]
    public Animator CharacterAnimator;
	public GameObject CharacterModelPrefab;
	
	public float OffsetY;
    [HideInInspector]
    public bool IsNPC = false;

	public List<ElementDefinition> Definitions = new List<ElementDefinition>();
	
	public bool RegisterHistory = true;
	public List<HistoryData> History = new List<HistoryData>();
	
	/// <summary>
	/// Frames left before IsWalk drops: NotifyIsWalk sets 2 and Update subtracts one per frame, so
	/// the walk animation outlasts movement by one frame.
	/// </summary>
	int IsWalkTick = 2;
	public bool IsInUI;
	/// <summary>
	/// Set to IsInUI at the end of UpdateState; until then a UI character makes ChangeVariation
	/// rewrite sprites even when the index hasn't changed, so the new Images get filled.
	/// </summary>
	public bool WasFirstUpdateImages;
	
	bool WasGenerateUIImages = false;
	
	void Awake()
	{
		
	}
	
	/// <summary>
	/// PrevPosition is taken before the first Update so the first movement step is measured from
	/// the spawn point.
	/// </summary>
	void Start()
	{		
		PrevPosition = transform.position;
		UpdateState();
		WasStart = true;
	}
	
	public void UpdateState()
	{
		if(IsInUI && !WasGenerateUIImages)
		{
			CheckIsCharacterModel();
			if(CharacterModel)
			{
				
				SpriteRenderer[] m_Renderers = CharacterModel.GetComponentsInChildren<SpriteRenderer>(true);
				foreach(SpriteRenderer ren in m_Renderers)
				{
					Image img = ren.gameObject.AddComponent<Image>();
					img.sprite = ren.sprite;
					img.color = ren.color;
					img.enabled = false;
					
					img.SetNativeSize();
					// SetNativeSize works in pixels; scaling to one hundredth turns a 200x300
					// pixel sprite into a 2x3 rect.
					img.transform.GetComponent<RectTransform>().sizeDelta *= 0.01f;
					
					
					if(img.sprite)
					{
						img.transform.GetComponent<RectTransform>().pivot = img.sprite.pivot;
						
						// Sprite.pivot is in pixels while RectTransform.pivot is normalized, so
						// it's divided by the sprite rect: pivot (50, 0) in a 100x200 rect gives
						// (0.5, 0).
						Vector2 prev = img.sprite.pivot;
						
						prev.x = prev.x / img.sprite.rect.size.x;
						prev.y = prev.y / img.sprite.rect.size.y;
						
						img.transform.GetComponent<RectTransform>().pivot = prev;
						
					}
					
					// An existing Canvas on the part is enabled with override sorting and the
					// renderer's sortingOrder, so the layers keep their draw order in UI.
					Canvas can = ren.gameObject.GetComponent<Canvas>();
					
					if(can)
					{
						can.enabled = true;
						can.sortingOrder = ren.sortingOrder;
						can.overrideSorting = true;
					}
					
					
					
					// Only visible renderers with a sprite are replaced by their Image; the rest
					// keep their state and the Image stays hidden.
					if(IsInUI && ren.enabled && img.sprite)
					{
						ren.enabled = false;
						img.enabled = true;
					}
				}
			}
		}
		
		{
			
			foreach(ElementDefinition def in Definitions)
			{
				ChangeVariation(def, def.VariationID);
			}
			WasFirstUpdateImages = IsInUI;
			
			WasStart = true;
		}
	}

	/// <summary>
	/// Compares position by position over this object's Definitions, so def needs at least as many
	/// elements; true only when every pair of IDs matches.
	/// </summary>
	public bool Compare(CharacterDefinition def)
	{
        int i = 0;
		foreach (ElementDefinition element in Definitions)
        {
			if (element.VariationID != def.Definitions[i].VariationID)
            {
                return false;
            }
            i++;
            
        }

        return true;
    }

	/// <summary>
	/// Gives a copy made by CopyComponent its own elements, so later changes to the original's
	/// variations don't reach it.
	/// </summary>
	public void DetachDefinitions()
	{
		// Only VariationID is carried over; each new element still refers to the same SwapDatas
		// list, so cached targets and sprite lists stay common to both.
		Definitions = Definitions.ConvertAll(e => new ElementDefinition { VariationID = e.VariationID, SwapDatas = e.SwapDatas });
	}
    
    //This function make sure that the CharacterModel exsist
    public void CheckIsCharacterModel()
    {
        if (!CharacterModel)
        {
			CharacterModel = Instantiate(CharacterModelPrefab);
			CharacterModel.transform.parent = transform;
            CharacterModel.transform.localPosition = new Vector3(0, OffsetY, 0);
            CharacterAnimator = CharacterModel.GetComponent<Animator>();
        }
    }
    
    //This variation make a changes on the character model
	public void ChangeVariation(ElementDefinition variation, int variationID = -1)
    {
        CheckIsCharacterModel();

        if (variation != null && CharacterModel)
        {
            //If the variation is random
            if (variationID < 0)
            {
                // With an existing index, a pick equal to it is retried up to 15 times and the
                // 16th pick is kept regardless; with a single sprite this ends on 0. The range
                // comes from the first SwapData, so SwapDatas must not be empty.
                int whileCount = 15;
                while (true)
                {
					variationID = Random.Range(0, variation.SwapDatas[0].SpritesToSwap.Count);

                    if (variation.VariationID >= 0 && whileCount > 0)
                    {
                        if (variationID == variation.VariationID)
                        {
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }

                    whileCount--;
                    
                }
            }

            if (variationID >= 0)
            {
                // Nothing is rewritten when the index is already applied, except for a UI
                // character whose Images haven't been filled yet.
                if (variation.VariationID != variationID || (IsInUI && !WasFirstUpdateImages))
                {
                    //Swap all the sprite renderers with the variationID
					foreach (SwapData swpd in variation.SwapDatas)
                    {
						// Lookup is by exact name among all descendants except the model root, and
						// the first match wins; a missed target stays null and is searched again
						// on the next call.
						if (!swpd.TargetSpriteRenderer)
                        {
                            //Try find the sprites
							Transform[] path = CharacterModel.GetComponentsInChildren<Transform>(true);
                            foreach (Transform t in path)
                            {
								if (t != CharacterModel.transform && t.name == swpd.TargetObjectName)
                                {
									swpd.TargetSpriteRenderer = t.GetComponent<SpriteRenderer>();
                                    break;
                                }
                            }
                        }
						
						if(!swpd.TargetImage)
						{
                            //Try find the sprites
							Transform[] path = CharacterModel.GetComponentsInChildren<Transform>(true);
                            foreach (Transform t in path)
                            {
								if (t != CharacterModel.transform && t.name == swpd.TargetObjectName)
                                {
									swpd.TargetImage = t.GetComponent<Image>();
                                    break;
                                }
                            }
						}
                        
						// variationID must be a valid index into every SpritesToSwap list; a null
						// slot hides the part, and this call never shows both renderer and Image.
						if (swpd.TargetSpriteRenderer)
                        {
							swpd.TargetSpriteRenderer.sprite = swpd.SpritesToSwap[variationID];
							swpd.TargetSpriteRenderer.enabled = swpd.TargetSpriteRenderer.sprite != null && !IsInUI;
						}
						
						if(swpd.TargetImage)
                        {
							swpd.TargetImage.sprite = swpd.SpritesToSwap[variationID];
							
							swpd.TargetImage.enabled = swpd.TargetImage.sprite != null && IsInUI;
							
							//Fix to make the new image as size as the sprite, maybe there is better solution
							if(swpd.TargetImage.enabled)
							{
								swpd.TargetImage.SetNativeSize();
								swpd.TargetImage.transform.GetComponent<RectTransform>().sizeDelta *= 0.01f;
								
								if(swpd.TargetImage.sprite)
								{
									Vector2 prev = swpd.TargetImage.sprite.pivot;
									
									prev.x = prev.x / swpd.TargetImage.sprite.rect.size.x;
									prev.y = prev.y / swpd.TargetImage.sprite.rect.size.y;
									
									swpd.TargetImage.transform.GetComponent<RectTransform>().pivot = prev;
									
								}
							}
						}
                        
                    }

                    //Update a new variation
                    variation.VariationID = variationID;
                }
            }
        }
    }
    
    Vector3 PrevPosition;
    bool IsWalk = false;
    bool WasStart = false;
    bool WasFirstUpdate = false;
    
    void Update()
    {
        //If it's a thief, save the frames
        if (GameController.Get().CurrentPhase == GAMEPHASE.THIEFPHASE)
        {
			if(RegisterHistory)
			{
				// A snapshot is added when History is empty or any current ID differs from the
				// last one, so History grows by one entry per change.
				bool makeNewStamp = History.Count <= 0;
				if(History.Count > 0)
				{
					int i = 0;
					
					foreach (int def in History[History.Count-1].VariationIDs)
                    {
						if (def != Definitions[i].VariationID)
                        {
                            makeNewStamp = true;
                            break;
                        }
                        i++;
					}
				}
				// Here we make all the checks for wheater we shall make new history check stamp
				if (makeNewStamp)
					MakeNewHistoryStamp();
			}
        }
        else if (GameController.Get().CurrentPhase == GAMEPHASE.COOKPHASE)
        {
			//If we have stamps
			if (History.Count > 0)
            {
                bool mustUpdate = false;

                // Newest to oldest, only the first snapshot stamped at or before PhaseTimer is
                // applied: stamps 0, 4.2 and 9 with PhaseTimer 6 apply the 4.2 one. Only elements
                // that differ are changed.
                for (int x = History.Count-1; x >= 0 ;x--)
                {
					if(GameController.Get().PhaseTimer >= History[x].TimeSinceStartStamp)
                    {
                        int i = 0;
                        foreach (int definition in History[x].VariationIDs)
                        {
							if (definition != Definitions[i].VariationID)
                            {
								
								ChangeVariation(Definitions[i], definition);
								
								mustUpdate = true;
                            }

                            i++;
                        }

                        if (mustUpdate)
                        {
                        }
                        break;
                    }
                }

                
            }
        }

		float speed = 1f;

		if(Time.deltaTime > 0)
		{
			Vector3 scale = transform.localScale;
			
			// With time paused deltaTime is 0, so PrevPosition is kept and the step isn't lost.
			var step = transform.position - PrevPosition;
			
			var distance = step.magnitude;
			
			speed = distance / Time.deltaTime;
			
			if (Mathf.Abs(distance) > 0.001f)
            {

                // Facing changes only past the horizontal threshold, which is larger for NPCs:
                // moving right makes x scale negative, moving left positive, and small sideways
                // jitter keeps the current facing.
                var threshold = 0.005f;
                if (IsNPC)
                {
                    threshold = 0.01f;
                }

                if (step.x > threshold)
                {
                    scale.x = -Mathf.Abs(transform.localScale.x);
                }
                else if (step.x < -threshold)
                {
                    scale.x = Mathf.Abs(transform.localScale.x);
                }

                transform.localScale = scale;

                NotifyIsWalk();
            }
            
			PrevPosition = transform.position;
		}

        //Update the animations
		if(CharacterAnimator)
		{
			if(IsWalk)
			{
				// 1 unit per second gives 0.45 + 0.4 = 0.85; from about 3.9 units per second the
				// clamp holds it at 2.
				CharacterAnimator.speed = Mathf.Clamp(0.45f + speed * 0.4f, 0.2f, 2f);
			}
			else
			{
				CharacterAnimator.speed = 1f;
			}
			
			CharacterAnimator.SetBool("Idle", !IsWalk);
			CharacterAnimator.SetBool("Walk", IsWalk);
		}
        
        IsWalkTick--;
        if (IsWalkTick <= 0)
        {
            IsWalk = false;
        }
		
		WasFirstUpdate = true;
    }

    public void MakeNewHistoryStamp()
    {
		var nhs = new HistoryData();
		nhs.TimeSinceStartStamp = GameController.Get().PhaseTimer;
		nhs.VariationIDs.Clear();
		foreach(ElementDefinition ed in Definitions)
		{
			nhs.VariationIDs.Add(ed.VariationID);
		}
		
		History.Add(nhs);
    }
    
    void NotifyIsWalk()
    {
        IsWalk = true;
        IsWalkTick = 2;
    }
}
