// The host's part: runs frames from typed commands and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Play
{
	public const string Commands = "commands: w|a|s|d|wd|... [frames, default 25]  e  q  esc  click  wait N  press NAME\n" +
		"  NAME: ChangeClothes IAmYourBro MagicTrick FootPrintItem TenthSense Wanted GoodCynk GeneralTutorial ThiefTutorial CockTutorial";

	/// <summary>
	/// Static, so it outlives a reload: a bubble object already printed is never printed again.
	/// </summary>
	static readonly HashSet<GameObject> seenBubbles = new HashSet<GameObject>();

	/// <summary>Runs one typed command and returns the screen after it.</summary>
	public static string Run(string line)
	{
		// Runs of spaces are dropped, so "  wd   10 " gives wd and 10; a blank line returns the
		// command list.
		var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string note = null;
		int count;
		if (words.Length == 0)
			return Commands;
		else if (words.Length <= 2 && words[0].All(c => "wasd".Contains(c)) && (words.Length == 1 || int.TryParse(words[1], out _)))
		{
			var held = words[0];
			// Each axis is the difference of its key pair: wd gives (1, 1), ad gives 0 across, ws
			// gives 0 up.
			Input.SetAxes((held.Contains('d') ? 1 : 0) - (held.Contains('a') ? 1 : 0), (held.Contains('w') ? 1 : 0) - (held.Contains('s') ? 1 : 0));
			// The TryParse check above guarantees this Parse succeeds; 25 frames of 0.02 s hold
			// the keys for half a second before the axes are released.
			Frames(words.Length == 2 ? int.Parse(words[1]) : 25);
			Input.SetAxes(0, 0);
		}
		else if (words.Length == 1 && new[] { "e", "q", "esc", "click" }.Contains(words[0]))
		{
			if (words[0] == "click") Input.Click();
			else Input.Press(words[0] == "e" ? KeyCode.E : words[0] == "q" ? KeyCode.Q : KeyCode.Escape);
			// A press or click lasts only the frame that follows, since Engine.Frame clears input
			// at its end, so one frame is enough.
			Frames(1);
		}
		else if (words.Length == 2 && words[0] == "wait" && int.TryParse(words[1], out count))
			Frames(count);
		else if (words.Length == 2 && words[0] == "press" && Level.Current.Buttons.TryGetValue(words[1], out var target))
		{
			// The first test is Unity's null check, so a destroyed button counts as hidden too.
			if (!target.button || !target.button.gameObject.activeInHierarchy)
				note = words[1] + " is hidden: not pressed";
			else if (!target.button.interactable)
				note = words[1] + " is not interactable: not pressed";
			else
			{
				// The click is handled in its frame; the next frame shows what it changed.
				target.click();
				// The stored Action is called directly rather than through the Button, so hiding
				// and interactable are checked by hand above.
				Frames(2);
			}
		}
		else
			return Commands;
		// Each branch that ran frames reports the screen, headed by the note when a press was
		// refused.
		return Show(note);
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Engine.Frame();
	}

	/// <summary>
	/// World position to two decimals, for example (-6.00, 3.00).
	/// </summary>
	static string At(Transform t) => $"({t.position.x:0.00}, {t.position.y:0.00})";

	/// <summary>A look as the variation of each part, hat/hair/clothes.</summary>
	public static string Look(CharacterDefinition d) => d ? string.Join("/", d.Definitions.Select(e => e.VariationID)) : "-";

	static string Show(string note)
	{
		var level = Level.Current;
		var game = level.Game;
		var o = new StringBuilder();
		if (note != null)
			o.AppendLine(note);
		// Picks the first tutorial still active in General, Thief, Cook order; its name is shown
		// only beside a stopped clock, without checking that it stopped time.
		var tutorial = new[] { game.GeneralTutorial, game.ThiefTutorial, game.CockTutorial }.FirstOrDefault(t => t && t.activeInHierarchy);
		o.AppendLine($"phase {game.CurrentPhase} | timer {game.TurnTimeText.text} | time " +
			(Time.timeScale > 0 ? "running" : "stopped" + (tutorial ? " by " + tutorial.name : "")) +
			(game.ClockSource.isPlaying ? " | clock ticking" : "") + $" | camera {At(Camera.main.transform)}" +
			(game.BlackScreen.activeInHierarchy ? $" | black screen {game.BlackScreen.GetComponent<RawImage>().color.a:0.00}" : ""));
		if (game.Thief)
		{
			var thief = game.Thief.GetComponent<ThiefController>();
			// A model x scale below zero reads as facing right.
			o.AppendLine($"thief {At(thief.transform)} look {Look(thief.MyCharacterDefinition)} facing {(thief.MyCharacterDefinition.transform.localScale.x < 0 ? "right" : "left")}" +
				(thief.GetComponent<Collider2D>().enabled ? "" : " collider off") + (thief.FootPrints.Count > 0 ? $" footprints {thief.FootPrints.Count}" : "") + Sound(thief));
		}
		if (game.Cook)
			o.AppendLine($"cook {At(game.Cook.transform)} look {Look(game.Cook.GetComponent<CockController>().MyCharacterDefinition)}{Sound(game.Cook.transform)}");
		if (game.RememberedDefinition)
			o.AppendLine($"portrait look {Look(game.RememberedDefinition.GetComponent<CharacterDefinition>())}{(game.RememberedDefinition.activeInHierarchy ? "" : " (hidden)")}");
		// Decor and visitor routes are printed only during the intro phase.
		if (game.CurrentPhase == GAMEPHASE.INTRO)
			o.AppendLine($"decor: {level.Ground.transform.childCount - 1} ground tiles, {string.Join(", ", level.Flowers.GetComponentsInChildren<SpriteRenderer>().Select(r => r.name))} on, " +
				$"spawn marker sprite {(level.SpawnMarker.GetComponent<SpriteRenderer>().enabled ? "shown" : "hidden")}");
		foreach (var visitor in level.Visitors.Where(v => v))
		{
			if (game.CurrentPhase == GAMEPHASE.INTRO)
				o.AppendLine($"{visitor.name} route {string.Join(" > ", visitor.WayPoints.Select(p => p.name))}");
			var sensor = visitor.GetComponent<Sensor>();
			o.AppendLine($"{visitor.name} {At(visitor.transform)} look {Look(visitor.MyCharacterDefinition)}" +
				(sensor ? " remembers " + string.Join(", ", sensor.Memory.Select(m => Look(m.Def) + " at " + m.LastThiefPosition)) : ""));
		}
		// Plain points print only their name and colour; other kinds add their type and position.
		o.AppendLine("points: " + string.Join(", ", level.Points.Where(p => p).Select(p =>
			$"{p.name}{(p.PointType == WayPoint.PointTypeEnum.Default ? "" : " " + p.PointType + " " + At(p.transform))} " +
			$"{ColorName(p.GetComponent<SpriteRenderer>().color)}{(p.CurrentNPC ? " held by " + p.CurrentNPC.name : "")}" +
			(p.WasUsed ? $" used at {p.UsedAtTimeSinceStartStamp:0.00} saw {Look(p.DefAfterUse)}" : "") + (p.WasQuery ? " asked" : ""))));
		var cook = game.Cook ? game.Cook.GetComponent<CockController>() : null;
		if (cook && cook.TargetPoint)
			o.AppendLine($"target {At(cook.TargetPoint.transform)} arrow {At(cook.TargetArrow.transform)}");
		// Objects without a parent are roots, so run-time copies such as coal dust and footprints
		// are found here; of the rest, only sprited objects still named New Game Object are
		// printed.
		foreach (var root in Engine.Roots)
		{
			var sprite = root.GetComponent<SpriteRenderer>();
			if (root.name == "CoalEffect")
				o.AppendLine($"dust {At(root.transform)}");
			else if (root.GetComponent<FootPrintImte>())
				o.AppendLine($"footprint shown {At(root.transform)}");
			else if (root.name == "New Game Object" && sprite && sprite.sprite)
				o.AppendLine($"sprite {sprite.sprite.name} {ColorName(sprite.color)} {At(root.transform)}");
		}
		if (cook && cook.QuestionedGuy)
			o.AppendLine($"accused {cook.QuestionedGuy.name}{(cook.QuestionedGuy.GetComponentInChildren<Animator>().GetBool("Item") ? ", item shown" : "")}");
		if (game.CookWinScreen.activeInHierarchy) o.AppendLine("WIN SCREEN");
		if (game.CookFailScreen.activeInHierarchy) o.AppendLine("FAIL SCREEN");
		var bubbles = level.Canvas.GetComponentsInChildren<FollowObject>().Select(f => f.gameObject).ToList();
		// seenBubbles.Add lets through only bubbles not met before, while the next line lists
		// every current bubble with its position.
		foreach (var bubble in bubbles.Where(seenBubbles.Add))
			o.AppendLine($"says {bubble.GetComponent<FollowObject>().Target.name}: \"{bubble.GetComponentInChildren<Text>().text}\"");
		if (bubbles.Count > 0)
			o.AppendLine("bubbles: " + string.Join(", ", bubbles.Select(b => $"{b.GetComponent<FollowObject>().Target.name} at {At(b.transform)}")));
		return o.ToString();
	}

	/// <summary>
	/// Reads only the AudioSource on the object itself, so a one-shot on a child such as the feet
	/// doesn't show.
	/// </summary>
	static string Sound(Component who) => who.GetComponent<AudioSource>().lastOneShot ? " last sound " + who.GetComponent<AudioSource>().lastOneShot.name : "";

	/// <summary>
	/// Colours are compared exactly; anything but red, green or magenta prints as white.
	/// </summary>
	static string ColorName(Color c) => c == Color.red ? "red" : c == Color.green ? "green" : c == Color.magenta ? "magenta" : "white";
}
