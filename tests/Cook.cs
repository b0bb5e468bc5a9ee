/*
 * Plays the cook's turn and checks what comes of it: movement and the camera box, asking stalls
 * and visitors, the accusation endings and the restart, and the four cook skills. Each test starts
 * a level through Match.ThiefTurn or Level.Load, then runs out the thief's turn with
 * Match.CookTurn before acting as the cook. AskHatStallInTheCookTurn and AccuseWithThiefAt build
 * shared set-ups. Portrait reads the remembered look that answers and skills overwrite, and Shown
 * finds the root drawing a given sprite.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CookTests
{
	static CharacterDefinition Portrait => Match.Game.RememberedDefinition.GetComponent<CharacterDefinition>();
	/// <summary>
	/// Gives the first root whose SpriteRenderer holds that sprite, or null, so Assert.True on the
	/// result checks through the Object bool operator that the sprite is on screen.
	/// </summary>
	static GameObject Shown(Sprite sprite) => Engine.Roots.FirstOrDefault(r => r.GetComponent<SpriteRenderer>() && r.GetComponent<SpriteRenderer>().sprite == sprite);

	[Fact]
	public void CookMovesFacesHisWayAndTheCameraFollowsInsideItsBox()
	{
		Match.ThiefTurn();
		Match.CookTurn();
		var cook = Match.Cook;
		var start = cook.transform.position;
		Play.Run("a 50");
		// Fifty frames of the a key move the cook 2 units left, and moving left gives his model a
		// positive x scale.
		Assert.Equal(start.x - 2f, cook.transform.position.x, 1);
		Assert.True(cook.MyCharacterDefinition.transform.localScale.x > 0);
		var before = cook.transform.position;
		Play.Run("wd 50");
		// Two keys held together still cover 2 units in 50 frames, so the diagonal input is
		// normalized rather than reaching about 2.83.
		Assert.Equal(2f, (cook.transform.position - before).magnitude, 1);
		Assert.True(cook.MyCharacterDefinition.transform.localScale.x < 0);

		// The view is 13.33 by 10 and the limit box 20 by 14 around the origin.
		Play.Run("wait 100");
		var camera = Camera.main.transform.position;
		// The clamp limits are half the room left on each side: (20 - 13.33) / 2 = 3.333 across
		// and (14 - 10) / 2 = 2 up and down.
		Assert.Equal(Mathf.Clamp(cook.transform.position.x, -3.333f, 3.333f), camera.x, 2);
		Assert.Equal(Mathf.Clamp(cook.transform.position.y, -2f, 2f), camera.y, 2);
		Match.Put(Match.Game.Cook, new Vector3(20, -20, 0));
		Play.Run("wait 100");
		// (20, -20) is outside the box on both axes, so the camera stops at the corner (3.333,
		// -2).
		Assert.Equal(3.333f, Camera.main.transform.position.x, 2);
		Assert.Equal(-2f, Camera.main.transform.position.y, 2);
	}

	/// <summary>The thief uses the hat stall at once; in the cook turn, once the replay has passed that, the cook asks it.</summary>
	static WayPoint AskHatStallInTheCookTurn()
	{
		Match.ThiefTurn(keepLevel: true);
		var hats = Match.Stall(WayPoint.PointTypeEnum.StallWithHats);
		Match.Put(Match.Game.Thief, hats.transform.position);
		Play.Run("e");
		Match.CookTurn();
		Play.Run("wait 10");
		Match.Put(Match.Game.Cook, hats.transform.position + new Vector3(0, -0.3f, 0));
		Play.Run("e");
		return hats;
	}

	[Fact]
	public void CookAsksAUsedStallThenAVisitorWhoSawThatLook()
	{
		Level.Load(2);
		var sensor = Level.Current.Visitors[0].GetComponent<Sensor>();
		// A range of 100 lets this visitor see the thief wherever he goes, so its memory holds the
		// look the stall gave.
		sensor.Range = 100f;
		var hats = AskHatStallInTheCookTurn();
		// Asking the used stall puts the look it kept after use into the portrait and marks the
		// stall as queried.
		Assert.Equal(Play.Look(hats.DefAfterUse), Play.Look(Portrait));
		Assert.True(hats.WasQuery);

		var witness = Level.Current.Visitors[0];
		Match.Put(Match.Game.Cook, witness.transform.position);
		Play.Run("e");
		Assert.Contains(Match.Said(witness), Match.Game.KnowTexts);
		var cook = Match.Cook;
		// The target is set at the last thief position of the one memory entry whose look matches
		// the portrait.
		Assert.Equal(sensor.Memory.Single(m => m.Def.Compare(Portrait)).LastThiefPosition, cook.TargetPoint.transform.position);
		var toTarget = (cook.TargetPoint.transform.position - cook.transform.position).normalized;
		// The arrow sits 0.2 units from the cook along the unit direction to the target.
		Assert.Equal(cook.transform.position + toTarget * 0.2f, cook.TargetArrow.transform.position);
	}

	[Fact]
	public void AnAskedStallIsNotAskedAgainAndWhoeverSawNothingSaysDunno()
	{
		Level.Load(2);
		AskHatStallInTheCookTurn();
		// Changing the portrait's first part makes a second stall answer visible; the look staying
		// changed after e shows an asked stall answers once.
		Portrait.ChangeVariation(Portrait.Definitions[0]);
		var look = Play.Look(Portrait);
		Play.Run("e");
		Assert.Equal(look, Play.Look(Portrait));

		var blind = Level.Current.Visitors[2].GetComponent<Sensor>();
		blind.Range = 0f;
		blind.Memory.Clear();
		Match.Put(Match.Game.Cook, blind.transform.position);
		Play.Run("e");
		// With range 0 and an empty memory this visitor has nothing to tell, so he says a dunno
		// line and no target is set.
		Assert.Contains(Match.Said(blind), Match.Game.DunnoTexts);
		Assert.Null(Match.Cook.TargetPoint);

		Match.Put(Match.Game.Cook, Match.Game.Thief.transform.position);
		Play.Run("e");
		Assert.Contains(Match.Said(Match.Thief), Match.Game.DunnoTexts);
		// Questioning the thief himself also gets a dunno line, with the negative answer sound.
		Assert.Equal(Match.Game.AnswerNegativeSND, Match.Cook.GetComponent<AudioSource>().lastOneShot);
	}

	[Fact]
	public void AccusingTheThiefWinsAndAClickStartsAgain()
	{
		Match.ThiefTurn();
		Match.CookTurn();
		Match.Put(Match.Game.Cook, new Vector3(0, -6, 0));
		// At (0, -6) nobody is close enough to accuse, so the phase stays COOKPHASE.
		Play.Run("q");
		Assert.Equal(GAMEPHASE.COOKPHASE, Match.Game.CurrentPhase);

		Match.Put(Match.Game.Cook, Match.Game.Thief.transform.position);
		Play.Run("q");
		var game = Match.Game;
		Assert.Equal(GAMEPHASE.ENDANIMATION, game.CurrentPhase);
		Assert.True(game.Thief.GetComponentInChildren<Animator>().GetBool("Item"));
		// The ending runs on timers: 80 frames bring the first item, the win screen and the cook's
		// line, 80 more the thief's second line, 260 more his third and END.
		Play.Run("wait 80");
		Assert.True(Shown(game.Items[0]));
		Assert.True(game.CookWinScreen.activeInHierarchy);
		Assert.Equal(game.WinSpeech1, Match.Said(Match.Cook));
		Play.Run("wait 80");
		Assert.Equal(game.WinSpeech2, Match.Said(Match.Thief));
		Play.Run("wait 260");
		Assert.Equal(game.WinSpeech3, Match.Said(Match.Thief));
		Assert.Equal(GAMEPHASE.END, game.CurrentPhase);

		Play.Run("click");
		// The click destroys the old controller, which then reads as false, and a new one begins
		// in INTRO.
		Assert.False(game);
		Assert.Equal(GAMEPHASE.INTRO, Match.Game.CurrentPhase);
	}

	[Fact]
	public void AWrongAccusationLosesWithItsOwnLine()
	{
		Match.ThiefTurn();
		Match.CookTurn();
		// A visitor more than 2 units from the thief makes sure the thief is not the nearer one at
		// the cook's spot.
		var visitor = Level.Current.Visitors.First(v => (v.transform.position - Match.Game.Thief.transform.position).magnitude > 2f);
		Match.Put(Match.Game.Cook, visitor.transform.position);
		Play.Run("q");
		var game = Match.Game;
		Assert.Equal(visitor.gameObject, Match.Cook.QuestionedGuy);
		Assert.True(visitor.GetComponentInChildren<Animator>().GetBool("Item"));
		Play.Run("wait 80");
		Assert.Equal(GAMEPHASE.END, game.CurrentPhase);
		Assert.Contains(game.Items.Skip(1), item => Shown(item));
		Assert.True(game.CookFailScreen.activeInHierarchy);
		Assert.Equal(game.FailWrongSpeech, Match.Said(Match.Cook));
	}

	[Fact]
	public void RunningOutOfTimeLosesWithTheTimeOutLineAndEscapeStartsAgain()
	{
		Match.ThiefTurn();
		Match.CookTurn();
		// 1500 frames outlast the cook's turn, so it ends with the time-out line.
		Play.Run("wait 1500");
		var game = Match.Game;
		Assert.Equal(GAMEPHASE.END, game.CurrentPhase);
		Assert.True(game.CookFailScreen.activeInHierarchy);
		Assert.Equal(game.FailTimeSpeech, Match.Said(Match.Cook));

		Play.Run("esc");
		Assert.False(game);
		Assert.Equal(GAMEPHASE.INTRO, Match.Game.CurrentPhase);
		Play.Run("wait 3");
		Assert.Equal(GAMEPHASE.THIEFPHASE, Match.Game.CurrentPhase);
		Assert.True(Match.Game.GeneralTutorial.activeInHierarchy);
	}

	static GameObject AccuseWithThiefAt(Vector3 offset)
	{
		Match.ThiefTurn();
		Match.CookTurn();
		foreach (var v in Level.Current.Visitors)
			v.MoveSpeed = 0f;
		Match.Thief.enabled = false;
		Play.Run("wait 200");
		var visitor = Level.Current.Visitors[0].transform.position;
		Match.Put(Match.Game.Thief, visitor + offset);
		// The cook is 0.5 right of the visitor: an offset of (0.1, 0, 0) puts the thief 0.4 away
		// and nearer, while a zero offset ties both at 0.5.
		Match.Put(Match.Game.Cook, visitor + new Vector3(0.5f, 0, 0));
		Play.Run("q");
		return Match.Cook.QuestionedGuy;
	}

	[Fact]
	public void AccusationTakesTheNearerOfVisitorAndThiefAndTheVisitorOnATie()
	{
		var accused = AccuseWithThiefAt(new Vector3(0.1f, 0, 0));
		Assert.Equal(Match.Game.Thief, accused);
		accused = AccuseWithThiefAt(Vector3.zero);
		Assert.Equal(Level.Current.Visitors[0].gameObject, accused);
	}

	[Fact]
	public void CookSkillsWorkOnce()
	{
		Match.ThiefTurn();
		// Walking right in the thief's turn leaves prints, which the 100 replay frames of the
		// cook's turn lay down.
		Play.Run("d 50");
		Match.CookTurn();
		Play.Run("wait 100");
		var prints = Match.Thief.FootPrints;
		var cook = Match.Cook;
		Match.Put(Match.Game.Cook, prints[0]);
		var item = Level.Current.Buttons["FootPrintItem"].button.GetComponent<FootPrintItem>();
		Play.Run("press FootPrintItem");
		// One marker appears for each print within FootPrintRange of the first print, where the
		// cook stands, and the ring turns green.
		Assert.Equal(prints.Count(p => (p - prints[0]).magnitude <= item.FootPrintRange), Engine.Roots.Count(r => r.GetComponent<FootPrintImte>()));
		Assert.Equal(Color.green, Shown(item.Vis).GetComponent<SpriteRenderer>().color);

		var thief = Match.Game.Thief.transform.position;
		Play.Run("press TenthSense");
		Assert.Equal(thief, cook.TargetPoint.transform.position);
		Play.Run("press Wanted");
		// Wanted copies the thief's current look into the portrait.
		Assert.Equal(Play.Look(Match.Thief.MyCharacterDefinition), Play.Look(Portrait));
		Play.Run("press GoodCynk");
		Assert.Equal(Match.Game.UsedSkillSND, cook.GetComponent<AudioSource>().lastOneShot);
		// Each skill works once; a second press reports it is not interactable.
		foreach (var skill in new[] { "FootPrintItem", "TenthSense", "Wanted", "GoodCynk" })
			Assert.Contains("not interactable", Play.Run("press " + skill));
	}

	[Fact]
	public void FootPrintsOutOfRangeShowARedRing()
	{
		Match.ThiefTurn();
		Match.CookTurn();
		// The thief never walked and the cook stands at (6, -6), so no print is in range: the ring
		// is red and no marker appears.
		Match.Put(Match.Game.Cook, new Vector3(6, -6, 0));
		Play.Run("press FootPrintItem");
		var item = Level.Current.Buttons["FootPrintItem"].button.GetComponent<FootPrintItem>();
		Assert.Equal(Color.red, Shown(item.Vis).GetComponent<SpriteRenderer>().color);
		Assert.DoesNotContain(Engine.Roots, r => r.GetComponent<FootPrintImte>());
	}
}
