/*
 * Sets a SpriteRenderer's sorting order from its position so lower sprites draw in front,
 * recomputing only when the position or AddZToSorting changes.
 */
using UnityEngine;

public class SpriteSorter : MonoBehaviour {
	[HideInInspector]
	public SpriteRenderer Rend;
	Vector3 PrevPosition;
  public float AddZToSorting;
  float PrevAddZToSorting;
	
	void Awake() {
		Rend = GetComponent<SpriteRenderer>();
		if (Rend) {
			UpdateOrder(Rend);
		}
		PrevPosition = transform.position;
	}

	void UpdateOrder (SpriteRenderer rend) {
    if (rend) {
			// E.g. y=2.5, x=3, AddZToSorting 0: -(250)-100000 = -100250, then -3 gives -100253; y
			// counts per hundredth of a unit, x per whole unit.
			rend.sortingOrder = -(int)((transform.position.y + AddZToSorting) * 100) - 100000;
			rend.sortingOrder += -(int)transform.position.x;
		}
	}

	void LateUpdate () {
		if (AddZToSorting != PrevAddZToSorting || transform.position != PrevPosition) {
			UpdateOrder(Rend);
			PrevPosition = transform.position;
      PrevAddZToSorting = AddZToSorting;
		}
  }
}
