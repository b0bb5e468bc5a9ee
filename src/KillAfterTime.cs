using UnityEngine;

public class KillAfterTime : MonoBehaviour {
  public float Time;
  // Use this for initialization
  void Start () {
    // Time here is this field, in seconds, not UnityEngine.Time.
    Destroy(gameObject, Time);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
