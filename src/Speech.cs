using UnityEngine;

public class Speech : MonoBehaviour {
  public GameObject LastDialogue;


	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

  /// <summary>
  /// Only one bubble per speaker: the new one replaces the previous.
  /// </summary>
  public void Speak(string text) {
    GameObject tNewDialogue = GameController.Get().DoTheSpeech(text, gameObject);
    if (LastDialogue != null) {
      Destroy(LastDialogue);
    }
    LastDialogue = tNewDialogue;
  }
}
