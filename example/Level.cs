// The host's part: the one level of the game, built in code the way the engine loads a scene. Art is
// blank placeholders and sounds are blank clips.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Level
{
	/// <summary>
	/// Assigned inside the callback that Engine.Load keeps, so a reload from Application.LoadLevel
	/// replaces it with a fresh level; Play reaches the buttons, visitors and points only through
	/// it.
	/// </summary>
	public static Level Current;

	public GameController Game;
	public GameObject Canvas;
	/// <summary>
	/// Filled in the constructor from Visitor1 to Visitor4; entries can be destroyed later, which
	/// is why Play skips those that test false.
	/// </summary>
	public readonly List<NPCController> Visitors = new List<NPCController>();
	public readonly List<WayPoint> Points = new List<WayPoint>();
	/// <summary>The buttons a player can press, each with what its click calls.</summary>
	public readonly Dictionary<string, (Button button, Action click)> Buttons = new Dictionary<string, (Button, Action)>();
	public GameObject Ground, Flowers, SpawnMarker, Oven;

	/// <summary>
	/// A seed replaces the generator of UnityEngine.Random before anything is built, so the same
	/// seed repeats the same draws; a later reload rebuilds through the stored callback without
	/// seeding again.
	/// </summary>
	public static void Load(int? seed = null)
	{
		if (seed.HasValue)
			UnityEngine.Random.InitState(seed.Value);
		Engine.Load(() => Current = new Level());
	}

	/// <summary>
	/// A root starts inactive so the components added while it is built don't come alive yet; the
	/// constructor switches on its roots at the end, never the Prefabs holder. A child stays active
	/// itself and follows its root; x and y are local to the parent and z is always 0.
	/// </summary>
	static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0)
	{
		var obj = new GameObject(name);
		if (parent == null)
			obj.SetActive(false);
		else
			obj.transform.parent = parent.transform;
		obj.transform.localPosition = new Vector3(x, y, 0);
		return obj;
	}

	/// <summary>
	/// The set callback runs right after AddComponent, so fields are filled before the object's
	/// root is switched on.
	/// </summary>
	static T Add<T>(GameObject obj, Action<T> set = null) where T : Component
	{
		var c = obj.AddComponent<T>();
		set?.Invoke(c);
		return c;
	}

	/// <summary>
	/// A 100 by 100 blank sprite with its pivot at the centre, named so Play can print it.
	/// </summary>
	static Sprite Blank(string name) => Named(Sprite.Create(new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f)), name);
	static T Named<T>(T obj, string name) where T : UnityEngine.Object { obj.name = name; return obj; }
	static AudioClip Clip(string name) => Named(new AudioClip(), name);
	static GameObject Sprited(string name, GameObject parent, float x = 0, float y = 0) { var o = Make(name, parent, x, y); Add<SpriteRenderer>(o, r => r.sprite = Blank(name)); return o; }

	/// <summary>
	/// Every reference is set in a set callback while all roots are still inactive, so nothing
	/// starts against a half-built scene.
	/// </summary>
	Level()
	{
		// Prefabs are assets: they sit under a holder that is never active.
		var prefabs = Make("Prefabs");
		// Only the Prefabs holder is inactive; the model and the other prefabs are active
		// themselves, so a copy made by Engine.Clone, which has no parent, is live once made.
		var model = Make("CharacterModel", prefabs);
		Add<Animator>(model);
		foreach (var (part, y, z) in new[] { ("Clothes", 0f, 0f), ("Hair", 0.3f, -0.5f), ("Hat", 0.45f, -0.6f) })
			Add<SpriteSorter>(Sprited(part, model, 0, y), s => s.AddZToSorting = z);
		var definition = Make("CharacterDefinition", prefabs);
		Add<CharacterDefinition>(definition, d =>
		{
			d.CharacterModelPrefab = model;
			// Elements go in the order hat, hair, clothes, the order Play.Look prints their
			// variations in; each part gets three blank sprites such as Hat0, Hat1 and Hat2.
			foreach (var part in new[] { "Hat", "Hair", "Clothes" })
			{
				var swap = new CharacterDefinition.SwapData { TargetObjectName = part };
				for (int i = 0; i < 3; i++)
					swap.SpritesToSwap.Add(Blank(part + i));
				var element = new CharacterDefinition.ElementDefinition();
				element.SwapDatas.Add(swap);
				d.Definitions.Add(element);
			}
		});
		var coal = Sprited("CoalEffect", prefabs);
		Add<KillAfterTime>(coal, k => k.Time = 1f);
		var footPrint = Sprited("FootPrint", prefabs);
		Add<FootPrintImte>(footPrint);
		var targetPoint = Sprited("TargetPoint", prefabs);
		var targetArrow = Sprited("TargetArrow", prefabs);
		var thief = Character("Thief", prefabs);
		// Character makes Feet its first child, so GetChild(0) picks the feet AudioSource rather
		// than the one on the character itself.
		Add<ThiefController>(thief, t => { t.CharacterDefinitionPrefab = definition; t.MoveSpeed = 2f; t.FootSource = thief.transform.GetChild(0).GetComponent<AudioSource>(); });
		var cook = Character("Cook", prefabs);
		Add<CockController>(cook, c =>
		{
			c.CharacterDefinitionPrefab = definition;
			c.MoveSpeed = 2f;
			c.FootSource = cook.transform.GetChild(0).GetComponent<AudioSource>();
			c.TargetPointPrefab = targetPoint;
			c.TargetArrowPrefab = targetArrow;
		});

		// The camera and the box it stays in.
		var camera = Make("Main Camera");
		camera.transform.localPosition = new Vector3(0, 0, -10);
		Add<Camera>(camera);
		var limit = Make("CameraLimit");
		// The limit is its own root at the origin, so the box's bounds span -10 to 10 in x and -7
		// to 7 in y.
		var controller = Add<CameraController>(camera, c => c.CameraMoveLimitCollider = Add<BoxCollider>(limit, b => b.size = new Vector3(20, 14, 1)));

		// The UI.
		Canvas = Make("Canvas");
		Add<Canvas>(Canvas);
		var black = Make("BlackScreen", Canvas);
		Add<RawImage>(black, r => r.color = Color.black);
		Add<RawImageFader>(black);
		Add<ELVONEXGraphicIgnoreRaycast>(black);
		var timer = Add<Text>(Make("TurnTime", Canvas));
		var thiefUI = Make("ThiefUI", Canvas);
		Skill<ChangeClothes>(thiefUI, s => s.Use);
		Skill<IAmYourBro>(thiefUI, s => s.Use);
		Skill<MagicTrick>(thiefUI, s => s.Use);
		var cookUI = Make("CookUI", Canvas);
		// The prefab and ring sprite are set once, at build time, because Skill calls this
		// function then and keeps only the Use it returns.
		Skill<FootPrintItem>(cookUI, s => { s.FootPrintPrefab = footPrint; s.Vis = Blank("Ring"); return s.Use; });
		Skill<TenthSense>(cookUI, s => s.Use);
		Skill<Wanted>(cookUI, s => s.Use);
		Skill<GoodCynk>(cookUI, s => s.Use);
		var portrait = Make("Portrait", cookUI);
		var win = Make("CookWinScreen", Canvas);
		var fail = Make("CookFailScreen", Canvas);
		var intro = Make("ThiefIntroDialogue", Canvas);
		Add<Text>(intro, t => t.text = "Steal the cook's dumplings, then blend in with the crowd.");
		var dialogue = Make("Dialogue", Canvas);
		Add<Text>(Make("Text", dialogue));
		var tutorials = new List<GameObject>();
		foreach (var name in new[] { "GeneralTutorial", "ThiefTutorial", "CockTutorial" })
		{
			var tutorial = Make(name, Canvas);
			var kill = Add<KillMe>(tutorial);
			// The key is the object's name and a press runs that tutorial's KillMe.DoIt; Play also
			// shows this name when time is stopped while the tutorial is active.
			Buttons[name] = (Add<Button>(tutorial), kill.DoIt);
			tutorials.Add(tutorial);
		}
		// These are children of the still inactive Canvas, so switching them off here keeps them
		// hidden when the Canvas is switched on.
		foreach (var hidden in new[] { win, fail, intro, dialogue, tutorials[0], tutorials[1], tutorials[2] })
			hidden.SetActive(false);

		// The game controller.
		var gameObject = Make("GameController");
		Add<AudioSource>(gameObject);
		var clock = Add<AudioSource>(Make("Clock", gameObject));
		Game = Add<GameController>(gameObject, g =>
		{
			g.BlackScreen = black; g.CookUI = cookUI; g.ThiefUI = thiefUI; g.MainUI = Canvas; g.TurnTime = 30f; g.TurnTimeText = timer;
			g.CookPrefab = cook; g.ThiefPrefab = thief; g.CookWinScreen = win; g.CookFailScreen = fail; g.Portrait = portrait;
			g.DialoguePrefab = dialogue; g.ThiefIntroDialogue = intro; g.MainCameraController = controller;
			g.GeneralTutorial = tutorials[0]; g.ThiefTutorial = tutorials[1]; g.CockTutorial = tutorials[2];
			g.StopTexts = new[] { "Nice weather today.", "I'll wait a bit here.", "Where did I put my list?" };
			g.DunnoTexts = new[] { "Dunno.", "Never seen anyone like that." };
			g.KnowTexts = new[] { "I know! Went that way!", "Yes, I saw that one!" };
			g.ChangeClothesTexts = new[] { "Nobody will know me now.", "A new me!" };
			g.FailTimeSpeech = "Too late, my dumplings are gone...";
			g.FailWrongSpeech = "That was not the thief...";
			g.WinSpeech1 = "Got you, thief!";
			g.WinSpeech2 = "Fine, here are your dumplings.";
			g.WinSpeech3 = "Next time I'll be faster...";
			g.ThiefMusic = Clip("ThiefMusic"); g.CookMusic = Clip("CookMusic"); g.AccusationSND = Clip("Accusation");
			g.AccusationWrongSND = Clip("AccusationWrong"); g.AnswerPositiveSND = Clip("AnswerPositive"); g.AnswerNegativeSND = Clip("AnswerNegative");
			g.ClothesChangeSND = Clip("ClothesChange"); g.CockQuestionSND = Clip("CockQuestion"); g.CockStepsSND = Clip("CockSteps");
			g.ThiefStepsSND = Clip("ThiefSteps"); g.TimeEndSND = Clip("TimeEnd"); g.UsedSkillSND = Clip("UsedSkill"); g.UsedSkillFailSND = Clip("UsedSkillFail");
			g.ClockSource = clock;
			g.CoalEffect = coal;
			g.Items = new[] { Blank("Dumplings"), Blank("Coal"), Blank("Sock") };
		});

		// The market square: plain points on a grid and one stall of each kind, each stall's booth a
		// box behind its point, between the point and the plain point above it.
		var market = Make("Market");
		int n = 0;
		// n is raised before use, so the points run from Point1 at (-6, 3) to Point12 at (6, -3);
		// the middle row holds only Point6 and Point7, leaving x -3, 0 and 3 to the stalls.
		foreach (var (x, y) in new[] { (-6, 3), (-3, 3), (0, 3), (3, 3), (6, 3), (-6, 0), (6, 0), (-6, -3), (-3, -3), (0, -3), (3, -3), (6, -3) })
			Point("Point" + ++n, market, x, y, WayPoint.PointTypeEnum.Default);
		foreach (var (name, x, kind) in new[] { ("HatStall", -3, WayPoint.PointTypeEnum.StallWithHats), ("BarberStall", 0, WayPoint.PointTypeEnum.StallWithBarber), ("ClothesStall", 3, WayPoint.PointTypeEnum.StallWithCloths) })
		{
			var stall = Point(name, market, x, 0, kind).gameObject;
			stall.tag = "Stall";
			// With offset (0, 1.2) and size (1.6, 1.2), the booth covers x from -0.8 to 0.8 around
			// the stall and y from 0.6 to 1.8, short of the plain point at y 3.
			Add<BoxCollider2D>(stall, b => { b.offset = new Vector2(0, 1.2f); b.size = new Vector2(1.6f, 1.2f); });
		}

		// Visitors, two of whom remember whom they see.
		var visitors = Make("Visitors");
		foreach (var (name, x, y, remembers) in new[] { ("Visitor1", -5f, 2f, true), ("Visitor2", 5f, 2f, false), ("Visitor3", -5f, -2f, true), ("Visitor4", 5f, -2f, false) })
		{
			var visitor = Make(name, visitors, x, y);
			Add<Speech>(visitor);
			// Only Visitor1 and Visitor3 get a Sensor, with range 3; Play shows memories only for
			// visitors that have one.
			if (remembers)
				Add<Sensor>(visitor, s => s.Range = 3f);
			Visitors.Add(Add<NPCController>(visitor, v => { v.CharacterDefinitionPrefab = definition; v.MoveSpeed = 1.5f; }));
		}

		// Decor.
		var decor = Make("Decor");
		Ground = Make("Ground", decor, -8, -6);
		var tile = Sprited("Tile", Ground);
		tile.SetActive(false);
		// The template tile is Ground's own child and is switched off; Play's tile count subtracts
		// one for it.
		Add<TileArray>(Ground, t => { t.TilePrefab = tile; t.RepatX = 5; t.RepatY = 4; t.OffsetInAxis = new Vector2(4, 4); });
		Flowers = Make("Flowers", decor, 7, -4);
		for (int i = 0; i < 3; i++)
			Sprited("Flower" + i, Flowers, i * 0.3f, 0);
		Add<ChildRandomizer>(Flowers);
		SpawnMarker = Sprited("SpawnMarker", decor, 0, -1);
		Add<DisableSpriteOnAwake>(SpawnMarker);
		Oven = Make("Oven", decor, -7, -4);
		Add<Animator>(Oven);
		var chimney = Make("Chimney", Oven, 0, 1);
		Add<Instantiator>(Oven, i => { i.Prefab = coal; i.ObjectAsSpawnPoint = chimney; i.Offset = new Vector3(0, 0.2f, 0); });

		// All objects exist; now they come alive, the game controller and the waypoints before the visitors.
		foreach (var root in new[] { gameObject, camera, limit, Canvas, market, visitors, decor })
			root.SetActive(true);
	}

	static GameObject Character(string name, GameObject prefabs)
	{
		var character = Make(name, prefabs);
		// Feet must stay the first child, because the thief and cook prefabs take their FootSource
		// from child 0; the AudioSource added further down is the one Play's last sound report
		// reads.
		Add<AudioSource>(Make("Feet", character));
		Add<Rigidbody2D>(character);
		Add<BoxCollider2D>(character, b => b.size = new Vector2(0.5f, 0.5f));
		Add<AudioSource>(character);
		Add<Speech>(character);
		return character;
	}

	WayPoint Point(string name, GameObject market, float x, float y, WayPoint.PointTypeEnum kind)
	{
		var point = Sprited(name, market, x, y);
		var wayPoint = Add<WayPoint>(point, w => { w.PointType = kind; w.MinWaitTime = 1f; w.MaxWaitTime = 3f; });
		Points.Add(wayPoint);
		return wayPoint;
	}

	void Skill<T>(GameObject ui, Func<T, Action> use) where T : Component
	{
		// The button object and its key in Buttons both take the component's type name, so press
		// TenthSense reaches that skill; use runs once here and its Action is what a press calls.
		var button = Make(typeof(T).Name, ui);
		var skill = button.AddComponent<T>();
		Buttons[typeof(T).Name] = (Add<Button>(button), use(skill));
	}
}
