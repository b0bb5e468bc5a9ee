/*
 * On Awake, builds a RepatX by RepatY grid of TilePrefab copies as children, spaced by
 * OffsetInAxis.
 */
using UnityEngine;

public class TileArray : MonoBehaviour
{
    public int RepatX;
    public int RepatY;
    public Vector2 OffsetInAxis;
    public GameObject TilePrefab;

    private void Awake()
    {
        //Build the tiles
        if (TilePrefab)
        {
            // The template is switched on so the copies start active, then switched off so it
            // stays hidden itself.
            TilePrefab.SetActive(true);
            for (int x=0; x<RepatX; x++)
            {
                for (int y=0; y<RepatY; y++)
                {
                    GameObject Tile = Instantiate(TilePrefab);
                    Tile.transform.parent = transform;
                    // With an offset of (1, 0.5), tile x=2, y=3 sits at (2, 1.5).
                    Tile.transform.localPosition = new Vector3(OffsetInAxis.x * x, OffsetInAxis.y * y, 0.0f);
                }
            }
            TilePrefab.SetActive(false);
        }
    }
}
