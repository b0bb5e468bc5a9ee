/*
 * Tests how visitors walk their routes, hold points, and remember the looks they saw. Each test
 * starts a turn through Match, advances the game with Play.Run commands, and then checks the
 * shared Level.Current state. The visitor route and position checks span a thief turn and the cook
 * turn that follows, and the memory checks read the Sensor on a visitor.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class VisitorTests
{
	/// <summary>
	/// A segment counts as blocked when any ray hit along it belongs to an object tagged "Stall".
	/// The ray length equals the distance, so hits beyond the target waypoint are ignored.
	/// </summary>
	static bool CrossesStall(WayPoint from, WayPoint to)
	{
		Vector2 a = from.transform.position, b = to.transform.position;
		return Physics2D.RaycastAll(a, (b - a).normalized, (b - a).magnitude).Any(h => h.collider.gameObject.tag == "Stall");
	}

	[Fact]
	public void VisitorsWalkLoopsAroundStallsHoldPointsAndStartOverAtATurnSwitch()
	{
		Match.ThiefTurn();
		var visitors = Level.Current.Visitors;
		// If the distinct first waypoints number the same as the visitors, no two visitors share a
		// start point.
		Assert.Equal(visitors.Count, visitors.Select(v => v.WayPoints[0]).Distinct().Count());
		foreach (var v in visitors)
		{
			Assert.InRange(v.WayPoints.Count, v.MinWayPointCount, 2 * Level.Current.Points.Count);
			Assert.Equal(v.WayPoints[0].transform.position, v.transform.position);
			// The modulo pairs the last waypoint with the first, so the closing leg of the loop is
			// checked too.
			for (int i = 0; i < v.WayPoints.Count; i++)
				Assert.False(CrossesStall(v.WayPoints[i], v.WayPoints[(i + 1) % v.WayPoints.Count]));
		}
		var starts = visitors.Select(v => v.transform.position).ToList();
		Play.Run("wait 300");
		Assert.All(visitors, v => Assert.NotEqual(starts[visitors.IndexOf(v)], v.transform.position));
		var held = Level.Current.Points.Where(p => p.CurrentNPC).ToList();
		Assert.NotEmpty(held);
		Assert.All(held, p => Assert.Equal(Color.red, p.GetComponent<SpriteRenderer>().color));
		Assert.Contains(visitors, v => v.GetComponent<Speech>().LastDialogue);

		// Picks a non-Default point that no visitor holds, then has the thief press e on it.
		var stall = Level.Current.Points.First(p => p.PointType != WayPoint.PointTypeEnum.Default && !p.CurrentNPC);
		Match.Put(Match.Game.Thief, stall.transform.position);
		Play.Run("e");
		Play.Run("wait 1");
		Assert.Equal(Color.magenta, stall.GetComponent<SpriteRenderer>().color);

		Match.CookTurn();
		// After the turn switch, each visitor is back within 0.01 of its first waypoint.
		Assert.All(visitors, v => Assert.True((v.WayPoints[0].transform.position - v.transform.position).magnitude < 0.01f));
	}

	[Fact]
	public void APointHeldByOneVisitorStopsAnotherUntilItIsFree()
	{
		Match.ThiefTurn();
		var visitors = Level.Current.Visitors;
		// Picks a walker whose second waypoint is no visitor's start point.
		var walker = visitors.First(v => !visitors.Any(o => o.WayPoints[0] == v.WayPoints[1]));
		var next = walker.WayPoints[1];
		// The holder is a visitor whose own route never includes that point.
		next.CurrentNPC = visitors.First(v => v != walker && !v.WayPoints.Contains(next));
		var at = walker.transform.position;
		Play.Run("wait 250");
		Assert.True((walker.transform.position - at).magnitude < 0.01f);
		next.CurrentNPC = null;
		Play.Run("wait 50");
		Assert.True((walker.transform.position - at).magnitude > 0.5f);
	}

	[Fact]
	public void SensorKeepsOneEntryPerLookSeenInTheCookTurnWithWhereItWasLastSeen()
	{
		Match.ThiefTurn(2);
		var sensor = Level.Current.Visitors[0].GetComponent<Sensor>();
		sensor.Range = 100f;
		var startLook = Play.Look(Match.Thief.MyCharacterDefinition);
		Play.Run("d 25");
		Play.Run("press ChangeClothes");
		var newLook = Play.Look(Match.Thief.MyCharacterDefinition);
		// In this match no visitor wears either of the thief's looks.
		Assert.DoesNotContain(Level.Current.Visitors, v => new[] { startLook, newLook }.Contains(Play.Look(v.MyCharacterDefinition)));
		Play.Run("d 25");
		// Nothing is recorded during the thief turn, even after the change of clothes.
		Assert.Empty(sensor.Memory);

		Match.CookTurn();
		Play.Run("wait 40");
		var thief = Match.Game.Thief.transform.position;
		var seen = Level.Current.Visitors.Select(v => Play.Look(v.MyCharacterDefinition)).Append(startLook).Append(newLook).Distinct();
		// There is one entry per distinct look, covering every visitor's look plus both of the
		// thief's looks.
		Assert.Equal(seen.OrderBy(l => l), sensor.Memory.Select(m => Play.Look(m.Def)).OrderBy(l => l));
		Assert.Equal(thief, sensor.Memory.Single(m => Play.Look(m.Def) == newLook).LastThiefPosition);
		// The entry for the old look keeps where the thief was before the change.
		Assert.NotEqual(thief, sensor.Memory.Single(m => Play.Look(m.Def) == startLook).LastThiefPosition);
	}

	[Fact]
	public void TwoVisitorsDressedAlikeShareOneMemoryEntry()
	{
		Level.Load(1);
		var visitors = Level.Current.Visitors;
		var twin = visitors[3].MyCharacterDefinition;
		// Copies visitor 1's variation for each slot into visitor 3, so both wear the same look.
		for (int i = 0; i < twin.Definitions.Count; i++)
			twin.ChangeVariation(twin.Definitions[i], visitors[1].MyCharacterDefinition.Definitions[i].VariationID);
		var sensor = visitors[0].GetComponent<Sensor>();
		sensor.Range = 100f;
		Match.ThiefTurn(keepLevel: true);
		Match.CookTurn();
		Play.Run("wait 1");
		Assert.Single(sensor.Memory, m => m.Def.Compare(twin));
		Assert.Equal(sensor.Memory.Count, sensor.Memory.Select(m => Play.Look(m.Def)).Distinct().Count());
	}
}
