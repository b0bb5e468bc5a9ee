using System.Linq;
using UnityEngine;
using Xunit;

// The engine state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the level the example plays and drives it with the example's own commands.</summary>
public static class Match
{
	public static GameController Game => Level.Current.Game;
	public static ThiefController Thief => Game.Thief.GetComponent<ThiefController>();
	public static CockController Cook => Game.Cook.GetComponent<CockController>();

	/// <summary>A new match in the thief's turn with both tutorials closed and time running.</summary>
	public static void ThiefTurn(int seed = 1, bool keepLevel = false)
	{
		if (!keepLevel)
			Level.Load(seed);
		Play.Run("wait 3");
		Play.Run("press GeneralTutorial");
		Play.Run("press ThiefTutorial");
	}

	/// <summary>Lets the rest of the thief's turn run out, then closes the cook's tutorial.</summary>
	public static void CookTurn()
	{
		while (Game.CurrentPhase != GAMEPHASE.COOKPHASE)
			Play.Run("wait 10");
		Assert.DoesNotContain("not pressed", Play.Run("press CockTutorial"));
	}

	/// <summary>The first point of that kind.</summary>
	public static WayPoint Stall(WayPoint.PointTypeEnum kind) => Level.Current.Points.First(p => p.PointType == kind);

	/// <summary>The text of the last bubble that someone spoke.</summary>
	public static string Said(Component who) => who.GetComponent<Speech>().LastDialogue.GetComponentInChildren<UnityEngine.UI.Text>().text;

	/// <summary>Places someone, body included, as a teleport does.</summary>
	public static void Put(GameObject who, Vector3 where)
	{
		who.transform.position = where;
		if (who.GetComponent<Rigidbody2D>())
			who.GetComponent<Rigidbody2D>().MovePosition(where);
	}
}

public class MatchTests
{
	[Fact]
	public void MatchStartsWithTutorialsThenTheTurnsSwitch()
	{
		Level.Load(1);
		Play.Run("wait 3");
		var game = Match.Game;
		Assert.Equal(GAMEPHASE.THIEFPHASE, game.CurrentPhase);
		Assert.Contains(Level.Current.Points, p => p.transform.position == game.Thief.transform.position);
		Assert.True(game.GeneralTutorial.activeInHierarchy);
		Assert.Equal(0f, Time.timeScale);
		var start = Play.Look(Match.Thief.MyCharacterDefinition);

		Assert.Contains("stopped by ThiefTutorial", Play.Run("press GeneralTutorial"));
		Assert.Equal(0f, Time.timeScale);
		Play.Run("press ThiefTutorial");
		Assert.Equal(1f, Time.timeScale);
		Play.Run("wait 500");
		Assert.Equal("19", game.TurnTimeText.text);
		Assert.False(game.ClockSource.isPlaying);
		Play.Run("press ChangeClothes");
		Play.Run("wait 500");
		Assert.True(game.ClockSource.isPlaying);
		Assert.NotEqual(start, Play.Look(Match.Thief.MyCharacterDefinition));

		Play.Run("wait 500");
		Assert.Equal(GAMEPHASE.COOKPHASE, game.CurrentPhase);
		Assert.Contains(Level.Current.Points, p => p.transform.position == game.Cook.transform.position);
		Assert.True(game.RememberedDefinition.activeInHierarchy);
		Assert.Equal(start, Play.Look(game.RememberedDefinition.GetComponent<CharacterDefinition>()));
		Assert.True(game.CockTutorial.activeInHierarchy);
		Assert.Equal(0f, Time.timeScale);
		Play.Run("press CockTutorial");
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("30", game.TurnTimeText.text);
	}
}
