using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the program afresh: no input held, no progress, the main menu on screen.
/// </summary>
public abstract class GameTest : IDisposable
{
	private readonly float m_DoNothingChance;

	protected GameTest()
	{
		foreach (string Button in new[] { "Cancel", "Hack", "Boost motion speed", "Use Skill [1]" })
			Input.SetButton(Button, false);
		Input.SetAxis("Move Forward/Backward", 0f);
		Input.SetAxis("Turn Left/Right", 0f);
		UnityEngine.Object.Destroy(Global.Instance.gameObject);
		Host.Start();
		m_DoNothingChance = Assets.BotParameters._DoNothingChance;
	}

	public void Dispose()
	{
		Assets.BotParameters._DoNothingChance = m_DoNothingChance;
	}

	protected static string Run(params string[] Lines)
	{
		var Output = new StringWriter();
		foreach (string Line in Lines)
			Host.Execute(Line, Output);
		return Output.ToString();
	}

	protected static string SceneName => SceneManager.GetActiveScene().name;

	protected static T Find<T>(string Name) where T : Component
	{
		return SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(Root => Root.GetComponentsInChildren<T>(true)).FirstOrDefault(Item => Item.name == Name);
	}

	protected static string TextOf(string Name) => Find<Text>(Name).text;

	protected static EntityController Player => PlayerController.Instance.ControlledEntity;

	protected static BotController[] Bots => BotController.Instances.ToArray();

	/// <summary>
	/// A level with one cell a location, where exactly BotCount bots are asked for.
	/// </summary>
	protected static MapAreaParameters NewLevel(int BotCount, params Vector3[] Locations)
	{
		return new MapAreaParameters
		{
			name = "Test level",
			_SpawnableAreas = new[] { Assets.NewMapAreaPrefab("Test Area", Locations.Select(Location => new[] { Location }).ToArray()) },
			_SpawnableBots = new[] { new MapAreaParameters.BotSpawningInfo { Prefab = Assets.BotPrefab, MinimumCount = BotCount, MaximumCount = BotCount } }
		};
	}

	/// <summary>
	/// Two bots 40 m apart, out of each other's sight.
	/// </summary>
	protected static MapAreaParameters NewPair() => NewLevel(2, new Vector3(0f, 0f, 20f), new Vector3(0f, 0f, -20f));

	/// <summary>
	/// Opens Gameplay on that level and runs until the player and the bots are up.
	/// </summary>
	protected static void Play(MapAreaParameters Level, bool AreBotsIdle = false)
	{
		if (AreBotsIdle)
			Assets.BotParameters._DoNothingChance = 1f;
		Global.Instance.CurrentMapAreaParameters = Level;
		Tools.LoadScene("Gameplay");
		Host.Wait(.12f);
	}

	protected static bool RunUntil(Func<bool> Condition, float Seconds)
	{
		for (int Frame = (int) (Seconds / Time.deltaTime); Frame > 0 && !Condition(); Frame--)
			EngineLoop.RunFrame();
		return Condition();
	}

	protected static void PlaceAt(Component Item, Vector3 Position)
	{
		Item.transform.position = Position;
	}

	/// <summary>
	/// Stands the player's character at the bot's hacking spot and holds Hack until it controls
	/// the bot.
	/// </summary>
	protected static void TakeBot(BotController Bot)
	{
		EntityController Entity = Bot.Entity;
		Run("hold Hack");
		Assert.True(RunUntil(() =>
		{
			if (Player.IsDefaultPlayerCharacter)
				PlaceAt(Player, Bot.HackingSpots.First().position);
			return Player == Entity;
		}, 20f));
		Run("release Hack");
	}
}
