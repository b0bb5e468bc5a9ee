/*
 * Drives the thief's turn and checks what the cook's turn replays from it: movement and facing,
 * footprints, stalls that swap one part of the look, the look history, the portrait shown in the
 * UI and the three thief skills. Looks are compared as the strings from Play.Look, whose
 * '/'-separated fields are the variation IDs of each part, as the History assertions show.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ThiefTests
{
	static CharacterDefinition Look => Match.Thief.MyCharacterDefinition;

	[Fact]
	public void ThiefMovesAndHisPathReplaysInTheCookTurn()
	{
		Match.ThiefTurn();
		var thief = Match.Thief;
		var start = thief.transform.position;
		Play.Run("d 50");
		Assert.Equal(start.x + 2f, thief.transform.position.x, 1);
		// Moving right gives the model a negative x scale; the left-up move after it makes it
		// positive again.
		Assert.True(thief.MyCharacterDefinition.transform.localScale.x < 0);
		var before = thief.transform.position;
		Play.Run("wa 50");
		Assert.Equal(2f, (thief.transform.position - before).magnitude, 1);
		Assert.True(thief.MyCharacterDefinition.transform.localScale.x > 0);
		var end = thief.transform.position;

		Match.CookTurn();
		Play.Run("wait 1");
		// The cook's turn starts the replay: after one frame the thief is back at his start with
		// his collider off, and 100 frames later close to where he stopped.
		Assert.Equal(start, thief.transform.position);
		Assert.False(thief.GetComponent<Collider2D>().enabled);
		Play.Run("wait 100");
		Assert.True((end - thief.transform.position).magnitude < 0.05f);
		// The replayed 4 units of path leave 15 to 21 prints, each more than FootPrintInterval
		// from the one before.
		Assert.InRange(thief.FootPrints.Count, 15, 21);
		for (int i = 1; i < thief.FootPrints.Count; i++)
			Assert.True((thief.FootPrints[i] - thief.FootPrints[i - 1]).magnitude > thief.FootPrintInterval);
		Play.Run("wait 80");
		Assert.Contains(Match.Said(thief), Match.Game.StopTexts);
	}

	[Fact]
	public void StallGivesItsPartANewVariationAndKeepsWhatItSaw()
	{
		Match.ThiefTurn();
		var barber = Match.Stall(WayPoint.PointTypeEnum.StallWithBarber);
		var start = Play.Look(Look);
		Play.Run("e");
		// Away from any stall, e changes nothing.
		Assert.Equal(start, Play.Look(Look));

		Match.Put(Match.Game.Thief, barber.transform.position + new Vector3(0.5f, 0, 0));
		var screen = Play.Run("e");
		var now = Play.Look(Look);
		// The barber stall swaps only the middle field: fields 0 and 2 must match and field 1 must
		// differ.
		Assert.Equal(start.Split('/')[0] + "/" + start.Split('/')[2], now.Split('/')[0] + "/" + now.Split('/')[2]);
		Assert.NotEqual(start.Split('/')[1], now.Split('/')[1]);
		Assert.True(barber.WasUsed);
		Assert.Contains("dust", screen);
		Assert.Contains(Match.Said(Match.Thief), Match.Game.ChangeClothesTexts);
		Play.Run("press ChangeClothes");
		Assert.NotEqual(now, Play.Look(Look));
		// The stall keeps the look from right after its use, not the one after the later
		// ChangeClothes.
		Assert.Equal(now, Play.Look(barber.DefAfterUse));
	}

	[Fact]
	public void EachPartChangesOnceAndAUsedStallIsNotOfferedAgain()
	{
		Match.ThiefTurn();
		var hats = Match.Stall(WayPoint.PointTypeEnum.StallWithHats);
		// A copy of the hat stall 2 units lower has the same kind, so using it shows a part
		// changes only once.
		var secondHats = Object.Instantiate(hats.gameObject, hats.transform.position + new Vector3(0, -2, 0), Quaternion.identity).GetComponent<WayPoint>();
		Match.Put(Match.Game.Thief, hats.transform.position);
		Play.Run("e");
		var afterFirst = Play.Look(Look);
		Match.Put(Match.Game.Thief, secondHats.transform.position);
		Play.Run("e");
		Assert.Equal(afterFirst, Play.Look(Look));
		Assert.False(secondHats.WasUsed);

		// The used hat stall is nearer than the barber stall, yet the barber's is the one offered.
		var barber = Match.Stall(WayPoint.PointTypeEnum.StallWithBarber);
		Match.Put(barber.gameObject, hats.transform.position + new Vector3(0.8f, 0, 0));
		// The thief is 0.1 from the used hats and 0.7 from the barber stall.
		Match.Put(Match.Game.Thief, hats.transform.position + new Vector3(0.1f, 0, 0));
		Play.Run("e");
		Assert.True(barber.WasUsed);
		Assert.NotEqual(afterFirst.Split('/')[1], Play.Look(Look).Split('/')[1]);
	}

	[Fact]
	public void LooksAreStampedInTheThiefTurnAndReplayedInTheCookTurn()
	{
		Match.ThiefTurn();
		var def = Look;
		Play.Run("wait 1");
		var start = Play.Look(def);
		Play.Run("wait 49");
		Play.Run("press ChangeClothes");
		var changed = Play.Look(def);
		Assert.Collection(def.History, first => { }, second => { });
		Assert.Equal(start, string.Join("/", def.History[0].VariationIDs));
		Assert.Equal(changed, string.Join("/", def.History[1].VariationIDs));
		var stamp = def.History[1].TimeSinceStartStamp;
		Assert.Equal(1.02f, stamp, 2);

		Play.Run("d 5");
		Assert.True(def.CharacterAnimator.GetBool("Walk"));
		Assert.True(def.transform.localScale.x < 0);
		Play.Run("wait 3");
		Assert.True(def.CharacterAnimator.GetBool("Idle"));

		var portrait = Match.Game.RememberedDefinition.GetComponent<CharacterDefinition>();
		// The portrait draws through UI Images: every SpriteRenderer of its model is off and every
		// Image is on with a sprite.
		Assert.True(portrait.IsInUI);
		Assert.All(portrait.CharacterModel.GetComponentsInChildren<SpriteRenderer>(true), r => Assert.False(r.enabled));
		Assert.All(portrait.CharacterModel.GetComponentsInChildren<Image>(true), i => Assert.True(i.enabled && i.sprite));
		Assert.All(portrait.Definitions, e => Assert.True(e.SwapDatas[0].TargetImage));

		Match.CookTurn();
		Play.Run("wait 1");
		Assert.Equal(start, Play.Look(def));
		// Steps one frame at a time until the phase timer is within 0.02 of the stamp; the look
		// must still be the first one there and the changed one two frames later.
		while (Match.Game.PhaseTimer + 0.02f < stamp)
			Play.Run("wait 1");
		Assert.Equal(start, Play.Look(def));
		Play.Run("wait 2");
		Assert.Equal(changed, Play.Look(def));

		// Five calls in a row each give the first part a new ID.
		for (int i = 0; i < 5; i++)
		{
			var before = def.Definitions[0].VariationID;
			def.ChangeVariation(def.Definitions[0]);
			Assert.NotEqual(before, def.Definitions[0].VariationID);
		}
	}

	[Fact]
	public void ThiefSkillsWorkOnce()
	{
		Match.ThiefTurn();
		var start = Play.Look(Look).Split('/');
		Play.Run("press ChangeClothes");
		// ChangeClothes alters exactly one field of the look.
		Assert.Single(Play.Look(Look).Split('/').Where((v, i) => v != start[i]));
		Assert.Contains("not interactable", Play.Run("press ChangeClothes"));

		var visitor = Level.Current.Visitors[1];
		Match.Put(Match.Game.Thief, visitor.transform.position);
		Play.Run("press IAmYourBro");
		// Beside a visitor, IAmYourBro leaves the thief and that visitor with one look.
		Assert.Equal(Play.Look(Look), Play.Look(visitor.MyCharacterDefinition));
		Assert.Equal(Match.Game.UsedSkillSND, Match.Thief.GetComponent<AudioSource>().lastOneShot);

		Play.Run("press MagicTrick");
		// MagicTrick moves the thief onto a waypoint.
		Assert.Contains(Level.Current.Points, p => p.transform.position == Match.Game.Thief.transform.position);
		Assert.Contains("not interactable", Play.Run("press MagicTrick"));
	}

	[Fact]
	public void IAmYourBroWithNoVisitorNearChangesNoLook()
	{
		Match.ThiefTurn();
		// At (0, -5) no visitor is in reach, so every look stays as it was and the fail sound
		// plays.
		Match.Put(Match.Game.Thief, new Vector3(0, -5, 0));
		var looks = Level.Current.Visitors.Select(v => Play.Look(v.MyCharacterDefinition)).ToList();
		Play.Run("press IAmYourBro");
		Assert.Equal(looks, Level.Current.Visitors.Select(v => Play.Look(v.MyCharacterDefinition)));
		Assert.Equal(Match.Game.UsedSkillFailSND, Match.Thief.GetComponent<AudioSource>().lastOneShot);
	}
}
