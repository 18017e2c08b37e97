/*
 * Main calls Start once, then passes each input line to Execute until input ends or the
 * application quits. Start hooks scene building and quitting only on its first call, then runs one
 * frame; the engine loop carries out a pending scene load at the end of that frame. Commands
 * either change input state that later frames read (hold, release, axis) or advance frames (wait,
 * click). Show only prints, so no time passes between commands except for those two.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start program: it does the host's part. It registers the assets, builds each scene by name
/// when it loads, opens the main menu and then runs the typed commands, one per line.
/// </summary>
public static class Host
{
	/// <summary>
	/// Start reseeds with this value on every call, so each start begins the same random sequence.
	/// </summary>
	private const int c_Seed = 1234;

	/// <summary>
	/// Keeps a second Start from subscribing Scenes.Build and the quit handler twice.
	/// </summary>
	private static bool s_IsListening;
	public static bool HasQuit { get; private set; }

	public static void Main()
	{
		Start();
		string Line;
		while (!HasQuit && (Line = Console.ReadLine()) != null)
			Execute(Line, Console.Out);
	}

	/// <summary>
	/// Seeds Random, registers the assets and runs the frame that loads "Main menu".
	/// </summary>
	public static void Start()
	{
		UnityEngine.Random.InitState(c_Seed);
		Assets.Register();
		if (!s_IsListening)
		{
			SceneManager.sceneLoaded += Scenes.Build;
			Application.quitting += () => HasQuit = true;
			s_IsListening = true;
		}
		// Cleared on each Start so that a quit from an earlier run does not stop this one.
		HasQuit = false;
		Tools.LoadScene("Main menu");
		EngineLoop.RunFrame();
	}

	#region COMMANDS
	public static void Execute(string Line, TextWriter Output)
	{
		// The line splits only at its first space: "axis 0.5 Move Forward" gives the command
		// "axis" and the argument "0.5 Move Forward". A blank line gives an empty command, which
		// the "" case ignores.
		string[] Words = Line.Trim().Split(new[] { ' ' }, 2);
		string Argument = Words.Length > 1 ? Words[1].Trim() : "";
		switch (Words[0])
		{
			case "click": Click(Argument, Output); break;
			case "hold": Input.SetButton(Argument, true); break;
			case "release": Input.SetButton(Argument, false); break;
			case "axis":
				string[] Parts = Argument.Split(new[] { ' ' }, 2);
				// The invariant culture makes "0.5" parse in any locale. The axis name is the rest
				// of the line and may contain spaces.
				if (Parts.Length == 2 && float.TryParse(Parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float Value))
					Input.SetAxis(Parts[1], Value);
				else
					Output.WriteLine("Usage: axis <value> <axis>");
				break;
			case "wait":
				if (float.TryParse(Argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float Seconds))
					Wait(Seconds);
				else
					Output.WriteLine("Usage: wait <seconds>");
				break;
			case "show": Show(Output); break;
			case "": break;
			default: Output.WriteLine("Unknown command: " + Line.Trim()); break;
		}
	}

	public static void Wait(float Seconds)
	{
		// Seconds become a frame count by rounding. If Time.deltaTime were 0.02, wait 1 would run
		// 50 frames. A zero or negative time runs no frame, and the loop stops early once the
		// application quits.
		for (int Frame = (int) Math.Round(Seconds / Time.deltaTime); Frame > 0 && !HasQuit; Frame--)
			EngineLoop.RunFrame();
	}

	private static void Click(string ButtonName, TextWriter Output)
	{
		Button Target = SceneManager.GetActiveScene().GetRootGameObjects()
			.SelectMany(Root => Root.GetComponentsInChildren<Button>(true))
			.FirstOrDefault(Item => Item.name == ButtonName);
		if (Target == null || !Target.gameObject.activeInHierarchy || !Target.interactable)
		{
			Output.WriteLine("Can't click \"{0}\".", ButtonName);
			return;
		}
		// The listeners run directly, and then one frame runs, so work that the click defers to
		// Start, Update or a scene load happens before the next command.
		Target.onClick.Invoke();
		EngineLoop.RunFrame();
	}

	private static void Show(TextWriter Output)
	{
		GameObject[] Roots = SceneManager.GetActiveScene().GetRootGameObjects();
		Output.WriteLine("Scene \"{0}\" at {1:0.00} s", SceneManager.GetActiveScene().name, Time.time);
		// Without the true argument, these searches skip inactive objects, unlike the Click
		// search.
		foreach (Text Item in Roots.SelectMany(Root => Root.GetComponentsInChildren<Text>()))
			Output.WriteLine("Text \"{0}\": {1}", Item.name, Item.text);
		foreach (Button Item in Roots.SelectMany(Root => Root.GetComponentsInChildren<Button>()))
			Output.WriteLine("Button \"{0}\": {1}", Item.name, Item.interactable ? "interactable" : "not interactable");
		foreach (Image Item in Roots.SelectMany(Root => Root.GetComponentsInChildren<Image>()))
			Output.WriteLine("Image \"{0}\": {1}", Item.name, Item.color);
		foreach (EntityController Item in Roots.SelectMany(Root => Root.GetComponentsInChildren<EntityController>()))
			Output.WriteLine("Entity \"{0}\": position {1}, heading {2:0.0}, health {3:0.0}", Item.name, Item.transform.position, Item.transform.eulerAngles.y, Item.Health);
		foreach (BotController Item in BotController.Instances)
			Output.WriteLine("Bot \"{0}\": {1}", Item.name, Item.CurrentState);
		if (CameraController.Instance != null)
			Output.WriteLine("Camera: position {0}", CameraController.Instance.transform.position);
	}
	#endregion
}
