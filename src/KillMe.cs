/*
 * Destroys its own GameObject whenever DoIt is called.
 */
using UnityEngine;

public class KillMe : MonoBehaviour {
  public void DoIt() {
    Destroy(gameObject);
  }
}
