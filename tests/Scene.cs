/*
 * Drives a level through Match and Play to check speech bubbles (their parent, follow target,
 * screen position, replacement and lifetime) and the scene helpers: tiling, the flower pick,
 * sprite sorting, the hidden spawn marker, the oven's spawner and the black screen's click filter.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SceneTests
{
	static GameObject Bubble(Component speaker) => speaker.GetComponent<Speech>().LastDialogue;

	[Fact]
	public void ABubbleFollowsItsSpeakerIsReplacedByHisNextLineAndGoesAfterFiveSeconds()
	{
		Match.ThiefTurn();
		var thief = Match.Thief;
		Match.Put(thief.gameObject, Match.Stall(WayPoint.PointTypeEnum.StallWithCloths).transform.position);
		Play.Run("e");
		var first = Bubble(thief);
		// A bubble is made under the dialogue prefab's parent, and the next line destroys the
		// previous bubble.
		Assert.Equal(Match.Game.DialoguePrefab.transform.parent, first.transform.parent);
		Play.Run("press ChangeClothes");
		var second = Bubble(thief);
		Assert.False(first);
		// Only one FollowObject on the canvas targets the thief, so the old bubble's follower is
		// gone too.
		Assert.Single(Level.Current.Canvas.GetComponentsInChildren<FollowObject>(), f => f.Target == thief.gameObject);
		Assert.Contains(second.GetComponentInChildren<Text>().text, Match.Game.ChangeClothesTexts);

		Play.Run("d 10");
		Assert.Equal(Camera.main.WorldToScreenPoint(thief.transform.position + new Vector3(0, 0.2f, 0)), second.transform.position);
		// Checks at 245 and 255 frames after the second line bracket the five-second lifetime.
		Play.Run("wait 235");
		Assert.True(second);
		Play.Run("wait 10");
		Assert.False(second);
	}

	[Fact]
	public void SceneHelpersLayTilesPickAChildSortSpritesHideTheMarkerSpawnAndLetClicksThrough()
	{
		Level.Load(1);
		var level = Level.Current;
		var tiles = level.Ground.GetComponent<TileArray>();
		var laid = level.Ground.GetComponentsInChildren<Transform>().Where(t => t.parent == level.Ground.transform).ToList();
		Assert.Equal(tiles.RepatX * tiles.RepatY, laid.Count);
		// The last tile lies at OffsetInAxis times one less than each repeat count.
		Assert.Contains(laid, t => t.localPosition == new Vector3(tiles.OffsetInAxis.x * (tiles.RepatX - 1), tiles.OffsetInAxis.y * (tiles.RepatY - 1), 0));
		Assert.False(tiles.TilePrefab.activeSelf);

		Assert.Single(level.Flowers.GetComponentsInChildren<SpriteRenderer>());
		Assert.False(level.SpawnMarker.GetComponent<SpriteRenderer>().enabled);

		Match.ThiefTurn(keepLevel: true);
		Transform Clothes(CharacterDefinition d) => d.CharacterModel.GetComponentsInChildren<Transform>().First(t => t.name == "Clothes");
		var thief = Clothes(Match.Thief.MyCharacterDefinition);
		var visitor = Clothes(level.Visitors[0].MyCharacterDefinition);
		int Order(Transform t) => t.GetComponent<SpriteRenderer>().sortingOrder;
		Match.Put(Match.Game.Thief, visitor.position + new Vector3(0, 0.5f, 0));
		Play.Run("wait 1");
		// Higher means behind: 0.5 above the visitor gives the thief a lower sorting order, 0.5
		// below a higher one.
		Assert.True(Order(thief) < Order(visitor));
		Match.Put(Match.Game.Thief, visitor.position + new Vector3(0, -0.5f, 0));
		Play.Run("wait 1");
		Assert.True(Order(thief) > Order(visitor));

		var oven = level.Oven.GetComponent<Instantiator>();
		typeof(Instantiator).GetMethod("SpawnObject", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(oven, null);
		Assert.Contains(Engine.Roots, r => r.name == "CoalEffect" && r.transform.position == oven.ObjectAsSpawnPoint.transform.position + oven.Offset);

		var filter = Match.Game.BlackScreen.GetComponent<ICanvasRaycastFilter>();
		// Both tested points are rejected, with and without a camera, so clicks pass through the
		// black screen.
		Assert.False(filter.IsRaycastLocationValid(new Vector2(400, 300), Camera.main));
		Assert.False(filter.IsRaycastLocationValid(new Vector2(0, 0), null));
	}
}
