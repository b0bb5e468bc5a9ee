using UnityEngine;
using UnityEngine.UI;

public class GoodCynk : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

  /// <summary>
  /// Skill button handler; disabling the button makes it one-shot.
  /// </summary>
  public void Use() {
    GetComponent<Button>().interactable = false;
    GameController.Get().Cook.GetComponent<AudioSource>().PlayOneShot(GameController.Get().UsedSkillSND);
  }
}
