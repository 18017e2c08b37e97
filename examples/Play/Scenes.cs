/*
 * Host hooks Build to SceneManager.sceneLoaded, and Build picks a builder by the exact scene name;
 * any other name builds nothing. Each builder makes inactive roots with NewRoot, adds the scene's
 * controllers, binds buttons to controller methods and fills their fields, then activates the
 * roots. The helpers create UI children at the parent's origin through Assets.NewChild.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds in code what each scene would hold. Each root is filled while inactive and then
/// activated, so its behaviours wake with their fields already set, as they do in a loaded scene.
/// </summary>
public static class Scenes
{
	public static void Build(Scene LoadedScene, LoadSceneMode Mode)
	{
		switch (LoadedScene.name)
		{
			case "Main menu": BuildMainMenu(); break;
			case "Help on start": BuildHelpOnStart(); break;
			case "Interlude": BuildInterlude(); break;
			case "Gameplay": BuildGameplay(); break;
		}
	}

	#region SCENES
	private static void BuildMainMenu()
	{
		var Root = NewRoot("Main Menu");
		var Menu = Root.AddComponent<MainMenuController>();
		NewButton(Root, "New game", Menu.StartNewGame);
		// Of the four buttons, only Continue is also handed to the controller; the others are
		// reached only through their listeners.
		Menu.ContinueGameButton = NewButton(Root, "Continue", Menu.ContinueGame);
		NewButton(Root, "Help", Menu.SeeHelpPages);
		NewButton(Root, "Quit", Menu.QuitApplication);
		Root.SetActive(true);
	}

	private static void BuildHelpOnStart()
	{
		// Each line becomes one help page in array order: a panel named Help Panel 1, 2 or 3
		// holding a text with that line.
		string[] Lines =
		{
			"Walk with Move Forward/Backward and Turn Left/Right; hold Boost motion speed to run.",
			"Stand at the hacking spot behind a bot and hold Hack to take control of it for a while.",
			"While you control a bot, hold Use Skill [1] to fire its energy gun. Win when no bot is left."
		};
		var Root = NewRoot("Help On Start");
		var Help = Root.AddComponent<HelpOnStartController>();
		for (int PageIndex = 0; PageIndex < Lines.Length; PageIndex++)
			NewText(NewImage(Root, "Help Panel " + (PageIndex + 1)).gameObject, "Help Text " + (PageIndex + 1)).text = Lines[PageIndex];
		NewButton(Root, "Next", Help.GotoNextPage);
		Root.SetActive(true);
	}

	private static void BuildInterlude()
	{
		var Root = NewRoot("Interlude");
		Root.AddComponent<InterludeLevelController>().Message = NewText(Root, "Message");
		Root.SetActive(true);
	}

	/// <summary>
	/// The scene has three separate roots: the gameplay controllers, the camera and the HUD. They
	/// are activated only at the end, Root first, then Camera, then Hud.
	/// </summary>
	private static void BuildGameplay()
	{
		var Root = NewRoot("Gameplay");
		// These values come from Assets, so Assets.Register must have run before this scene loads,
		// as Host.Start ensures; otherwise they are null.
		Root.AddComponent<GameplayController>()._DefaultSettings = Assets.DefaultSettings;
		Root.AddComponent<PlayerController>()._DefaultPlayerCharacterPrefab = Assets.DefaultPlayerCharacterPrefab;

		var Camera = NewRoot("Main Camera");
		var Follower = Camera.AddComponent<CameraController>();
		Follower._MinimumDistance = 2f;
		Follower._MaximumDistance = 6f;
		Follower._ElevationAngleAtMinimumDistance = 10f;
		Follower._ElevationAngleAtMaximumDistance = 40f;

		var Hud = NewRoot("HUD");
		var UI = Hud.AddComponent<PlayerUIController>();
		UI._HealthValue = NewText(Hud, "Health Value");
		UI._BoostSkillPanel = NewImage(Hud, "Boost Panel");
		UI._BoostValue = NewText(UI._BoostSkillPanel.gameObject, "Boost Value");
		UI._HackSkillPanel = NewImage(Hud, "Hack Panel");
		UI._HackValue = NewText(UI._HackSkillPanel.gameObject, "Hack Value");
		UI._ControlSkillPanel = NewImage(Hud, "Control Panel");
		UI._ControlValue = NewText(UI._ControlSkillPanel.gameObject, "Control Value");
		// The three arrays are filled index by index, so panel i holds name i and value i; keep
		// their lengths equal when changing the count of 2.
		UI._SkillPanels = new Image[2];
		UI._SkillNames = new Text[2];
		UI._SkillValues = new Text[2];
		for (int SkillIndex = 0; SkillIndex < 2; SkillIndex++)
		{
			UI._SkillPanels[SkillIndex] = NewImage(Hud, "Skill Panel " + (SkillIndex + 1));
			UI._SkillNames[SkillIndex] = NewText(UI._SkillPanels[SkillIndex].gameObject, "Skill Name " + (SkillIndex + 1));
			UI._SkillValues[SkillIndex] = NewText(UI._SkillPanels[SkillIndex].gameObject, "Skill Value " + (SkillIndex + 1));
		}
		UI._VictoryPanel = NewImage(Hud, "Victory Panel");
		NewText(UI._VictoryPanel.gameObject, "Victory Message").text = "Victory! Press Cancel to go on.";
		UI._GameOverPanel = NewImage(Hud, "Game Over Panel");
		NewText(UI._GameOverPanel.gameObject, "Game Over Message").text = "Game over. Press Cancel to return to the main menu.";
		// Green marks an enabled skill panel and grey a disabled one, both with alpha 1.
		UI._EnabledSkillPanelColor = new Color(.2f, .8f, .2f);
		UI._DisabledSkillPanelColor = new Color(.4f, .4f, .4f);

		Root.SetActive(true);
		Camera.SetActive(true);
		Hud.SetActive(true);
	}
	#endregion

	#region HELPERS
	/// <summary>
	/// A new GameObject has no behaviour yet, so deactivating it right after construction is early
	/// enough to keep every later Awake back.
	/// </summary>
	private static GameObject NewRoot(string Name)
	{
		var Root = new GameObject(Name);
		Root.SetActive(false);
		return Root;
	}

	/// <summary>
	/// Host's click command finds buttons by these exact names, such as "New game", and fires the
	/// listener added here through onClick.Invoke.
	/// </summary>
	private static Button NewButton(GameObject Parent, string Name, UnityAction OnClick)
	{
		var NewOne = Assets.NewChild(Parent, Name, Vector3.zero).AddComponent<Button>();
		NewOne.onClick.AddListener(OnClick);
		return NewOne;
	}

	private static Text NewText(GameObject Parent, string Name)
	{
		return Assets.NewChild(Parent, Name, Vector3.zero).AddComponent<Text>();
	}

	private static Image NewImage(GameObject Parent, string Name)
	{
		return Assets.NewChild(Parent, Name, Vector3.zero).AddComponent<Image>();
	}
	#endregion
}
