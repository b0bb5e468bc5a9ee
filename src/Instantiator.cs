/*
 * Spawns Prefab at ObjectAsSpawnPoint, or at the prefab's own position if none is set, then shifts
 * it by Offset.
 */
using UnityEngine;

public class Instantiator : MonoBehaviour {
  public Vector3 Offset;
  public GameObject ObjectAsSpawnPoint;
  public GameObject Prefab;


  void SpawnObject() {
    if (Prefab) {
      GameObject NewObject = Instantiate(Prefab);
      if (ObjectAsSpawnPoint) {
        NewObject.transform.position = ObjectAsSpawnPoint.transform.position;
      }
      NewObject.transform.position += Offset;
    }
  }
}
