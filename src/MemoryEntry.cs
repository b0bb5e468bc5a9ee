/*
 * Pairs a remembered character definition with the position where Sensor last saw it.
 */
using UnityEngine;

public class MemoryEntry {
  public CharacterDefinition Def;
  public Vector3 LastThiefPosition;
}
