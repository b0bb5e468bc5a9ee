/*
 * Spends a one-use UI skill that moves the thief to a random waypoint from the GameController's
 * list, then plays the skill sound and spawns CoalEffect there.
 */
using UnityEngine;
using UnityEngine.UI;

public class MagicTrick : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

  public void Use() {
    GetComponent<Button>().interactable = false;
    // Integer Random.Range excludes the max, so any index from 0 to Count-1 can be picked.
    WayPoint tRandomPoint = GameController.Get().WayPoints[Random.Range(0, GameController.Get().WayPoints.Count)];
    GameController.Get().Thief.transform.position = tRandomPoint.transform.position;
    GameController.Get().Thief.GetComponent<AudioSource>().PlayOneShot(GameController.Get().UsedSkillSND);
    Instantiate(GameController.Get().CoalEffect, tRandomPoint.transform.position, Quaternion.identity);
  }
}
