using UnityEngine;
using UnityEngine.UI;

public class TenthSense : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

  public void Use() {
    GetComponent<Button>().interactable = false;
    // Points the cook at where the thief is right now, not a tracked target.
    GameController.Get().Cook.GetComponent<CockController>().SetTarget(GameController.Get().Thief.transform.position);
    GameController.Get().Cook.GetComponent<AudioSource>().PlayOneShot(GameController.Get().UsedSkillSND);
  }
}
