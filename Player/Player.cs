// The host's part of the Unity player: it builds the "Initialize", "Game" and "Bonus" scenes in
// code, as the editor would have laid them out, passes the user's commands in and prints a short
// screen after each.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Player
{
	public static bool IsDebug;
	/// <summary>
	/// Each reel column's strip of icon types: 1..13 here, one icon a strip in tests that need a
	/// fixed result.
	/// </summary>
	public static int[][] Strips = Enumerable.Repeat(Enumerable.Range(1, 13).ToArray(), 5).ToArray();

	public static void Main(string[] args)
	{
		IsDebug = args.Contains("--debug");
		Start();
		Console.Write(Screen());
		string command;
		while ((command = Console.ReadLine()) != null)
		{
			Do(command);
			Console.Write(Screen());
		}
	}

	/// <summary>
	/// Loads Initialize, whose Initialize component opens Game, and runs until Game has started.
	/// </summary>
	public static void Start()
	{
		Engine.Scenes["Initialize"] = () => Add<Initialize>("Initialize").IsDebug = IsDebug;
		Engine.Scenes["Game"] = BuildGame;
		Engine.Scenes["Bonus"] = BuildBonus;
		SceneManager.LoadScene("Initialize");
		Engine.Run(0.1f);
	}

	/// <summary>
	/// "wait S" lets S seconds pass, "back" is the back key, a name clicks the object shown under
	/// it; then one frame runs.
	/// </summary>
	public static void Do(string command)
	{
		command = command.Trim();
		float seconds;
		if (command.StartsWith("wait ") && float.TryParse(command.Substring(5), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
		{
			Engine.Run(seconds);
		}
		else if (command == "back")
		{
			Engine.KeyUp(KeyCode.Escape);
		}
		else if (command.Length > 0)
		{
			var target = GameObject.Find(command);
			if (target == null)
			{
				Console.WriteLine("Nothing called \"" + command + "\" is shown here.");
			}
			else
			{
				target.SendMessage("OnMouseDown");
			}
		}
		Engine.Frame();
	}

	private static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component, new()
	{
		var gameObject = new GameObject(name);
		gameObject.transform.parent = parent == null ? null : parent.transform;
		gameObject.SetActive(active);
		return gameObject.AddComponent<T>();
	}

	/// <summary>
	/// Sets a field by name, public or [SerializeField], as Unity fills a scene's references.
	/// </summary>
	private static void Set(object owner, string field, object value)
	{
		owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(owner, value);
	}

	private static void BuildGame()
	{
		var game = Add<GameManager>("GameManager");
		foreach (var button in new[] { "SpinButton", "LinesButton", "BetOneButton", "BetMaxButton", "ExtraCreditsButton", "HelpButton" })
		{
			Set(game, button, Add<tk2dUIItem>(button));
		}
		game.AutoSpinButton = Add<tk2dUIToggleButton>("AutoSpinButton");
		foreach (var text in new[] { "BetPerLineText", "TotalBetText", "CreditsText", "WinText", "LinesText", "MultipliedText", "FreeGamesText" })
		{
			Set(game, text, Add<tk2dTextMesh>(text));
		}
		game.LinesNumber = Enumerable.Range(1, 20).Select(line =>
		{
			var number = Add<LinesNumber>("LinesNumber" + line);
			number.Line = line;
			Set(number, "_numberAnimator", number.gameObject.AddComponent<tk2dSpriteAnimator>());
			Set(number, "_lineAnimator", Add<tk2dSpriteAnimator>("LinePreview" + line, number.gameObject));
			return number;
		}).ToArray();
		game.Reel = Add<Reel>("Reel");
		game.Reel.Strips = Strips;
		game.Reel.Symbols = Enumerable.Range(1, 15).Select(cell =>
		{
			var symbol = Add<Symbol>("Symbol" + cell, game.Reel.gameObject);
			symbol.gameObject.AddComponent<tk2dSpriteAnimator>();
			return symbol;
		}).ToArray();
		game.Lines = Enumerable.Range(1, 20).Select(line => Add<tk2dSprite>("Line" + line, null, false)).ToArray();
		game.ExtraCreditsPanel = Add<tk2dSprite>("ExtraCreditsPanel", null, false).gameObject;
		game.ExtraCreditsCloseButton = Add<tk2dUIItem>("ExtraCreditsCloseButton", game.ExtraCreditsPanel);
		game.MegaWin = Add<tk2dSprite>("MegaWin", null, false).gameObject;
		var help = Add<tk2dSpriteAnimator>("HelpPanel", null, false);
		help.Play("Info1");
		game.HelpPanel = help.gameObject;
		game.CloseHelpButton = Add<tk2dUIItem>("CloseHelpButton", game.HelpPanel);
		var info = game.HelpPanel.AddComponent<InfoPanel>();
		info.LeftButton = Add<tk2dUIItem>("LeftButton", game.HelpPanel);
		info.RightButton = Add<tk2dUIItem>("RightButton", game.HelpPanel);
		var coins = Add<CoinsManager>("CoinsManager");
		coins.CoinPrefab = Add<Coin>("Coin", null, false);
		coins.NumInstancesAtStart = 20;
	}

	private static void BuildBonus()
	{
		var bonus = Add<BonusManager>("BonusManager");
		bonus.MultipliedText = Add<tk2dTextMesh>("MultipliedText");
		bonus.FreeGamesText = Add<tk2dTextMesh>("FreeGamesText");
		// One tile per prize in the pool.
		for (var tile = 1; tile <= 7; tile++)
		{
			Add<tk2dSpriteAnimator>("Bonus" + tile).gameObject.AddComponent<Bonus>();
		}
	}

	/// <summary>
	/// The scene, its texts, the reel grid, what is shown and the sounds played since the last one.
	/// </summary>
	public static string Screen()
	{
		var shown = Engine.Objects.Where(o => o.activeInHierarchy).ToList();
		var screen = new StringBuilder("== " + Engine.Scene + " ==\n");
		screen.AppendLine(string.Join(" | ", shown.Select(o => o.GetComponent<tk2dTextMesh>()).Where(t => t != null)
			.Select(t => t.gameObject.name.Replace("Text", string.Empty) + " " + t.text)
			.Concat(shown.Select(o => o.GetComponent<tk2dUIToggleButton>()).Where(t => t != null)
				.Select(t => t.gameObject.name + (t.IsOn ? " on" : " off")))));
		var indicators = shown.Select(o => o.GetComponent<LinesNumber>()).Where(l => l != null && l.IsActive).ToList();
		if (indicators.Any())
		{
			screen.AppendLine("Line indicators on: " + string.Join(" ", indicators.Select(l => l.Line)));
		}
		var reel = shown.Select(o => o.GetComponent<Reel>()).FirstOrDefault(r => r != null);
		for (var row = 0; reel != null && row < 3; row++)
		{
			// A * marks a cell that plays its win clip.
			screen.AppendLine(string.Concat(Enumerable.Range(0, 5).Select(column => reel.Symbols[column * 3 + row])
				.Select(s => s.IconType.ToString().PadLeft(4) + (s.GetComponent<tk2dSpriteAnimator>().Clip.StartsWith("Win") ? "*" : " "))));
		}
		var things = shown.Where(o => Regex.IsMatch(o.name, @"^(Line\d+|LinePreview\d+|Bonus\d+|ExtraCreditsPanel|MegaWin|HelpPanel)$"))
			.Select(o => o.GetComponent<tk2dSpriteAnimator>() == null ? o.name : (o.name + " " + o.GetComponent<tk2dSpriteAnimator>().Clip).Trim()).ToList();
		var coins = shown.Count(o => o.GetComponent<Coin>() != null);
		if (coins > 0)
		{
			things.Add("coins falling×" + coins);
		}
		if (things.Any())
		{
			screen.AppendLine("Shown: " + string.Join(", ", things));
		}
		if (SoundManager.Played.Any())
		{
			screen.AppendLine("Sounds: " + string.Join(", ", SoundManager.Played.GroupBy(s => s).Select(g => g.Count() > 1 ? g.Key + "×" + g.Count() : g.Key)));
			SoundManager.Played.Clear();
		}
		return screen.ToString();
	}
}
