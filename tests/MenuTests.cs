/*
 * Walks the main menu, help and interlude scenes by clicking buttons and pressing Cancel, then
 * checks the scene name and the level that Global records for the next gameplay scene. The first
 * test asserts that the main menu is the starting scene, and tests that need another scene load it
 * through Tools.LoadScene.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
	[Fact]
	public void NewGameStartsLevel1AndQuitEndsTheProgram()
	{
		Assert.Equal("Main menu", SceneName);
		Assert.False(Find<Button>("Continue").interactable);
		// A disabled button refuses the click, and Run returns the refusal message.
		Assert.Contains("Can't click \"Continue\"", Run("click Continue"));

		Run("click New game");
		Assert.Equal("Interlude", SceneName);
		Assert.Equal(0, Global.Instance.CurrentLevel);
		Assert.Same(Assets.Level1, Global.Instance.CurrentMapAreaParameters);

		Tools.LoadScene("Main menu");
		// The short wait after loading a scene gives it a frame to start before any button is
		// clicked.
		Run("wait 0.02", "click Quit");
		Assert.True(Host.HasQuit);
	}

	[Fact]
	public void ContinueResumesTheFirstUnfinishedLevel()
	{
		// Level indices start at zero, so a first unfinished level of 1 leads to Level2.
		Global.Instance.FirstUnfinishedLevel = 1;
		Tools.LoadScene("Main menu");
		Run("wait 0.02", "click Continue");
		Assert.Equal("Interlude", SceneName);
		Assert.Equal(1, Global.Instance.CurrentLevel);
		Assert.Same(Assets.Level2, Global.Instance.CurrentMapAreaParameters);
	}

	[Fact]
	public void WithoutTheLevelListNoButtonIsInteractable()
	{
		// Registering null at the pass-through path hides the level list; Assets.Register
		// afterwards puts it back for later tests.
		Resources.Register(Assets.c_PassThroughPath, null);
		Tools.LoadScene("Main menu");
		Run("wait 0.02");
		Assets.Register();
		foreach (string Name in new[] { "New game", "Continue", "Help", "Quit" })
			Assert.False(Find<Button>(Name).interactable);
	}

	[Fact]
	public void HelpPagesShowInTurnAndCancelOnlyLeavesALaterPage()
	{
		Run("click Help");
		Assert.Equal("Help on start", SceneName);
		Assert.Contains("Help Text 1", Run("show"));

		// Cancel on the first help page is ignored, but on a later page it returns to the main
		// menu.
		Run("hold Cancel", "release Cancel", "wait 0.02");
		Assert.Equal("Help on start", SceneName);

		Run("click Next");
		string Screen = Run("show");
		Assert.Contains("Help Text 2", Screen);
		Assert.DoesNotContain("Help Text 1", Screen);
		Run("hold Cancel", "release Cancel", "wait 0.02");
		Assert.Equal("Main menu", SceneName);

		// Clicking Next on the third page returns to the main menu.
		Run("click Help", "click Next", "click Next");
		Assert.Contains("Help Text 3", Run("show"));
		Run("click Next");
		Assert.Equal("Main menu", SceneName);
	}

	[Fact]
	public void InterludeLoadsGameplayAfterThreeSeconds()
	{
		Run("click New game");
		Assert.Equal("Entering into LEVEL 1", TextOf("Message"));
		// The scene switch must happen between 2.9 s and 3 s.
		Run("wait 2.9");
		Assert.Equal("Interlude", SceneName);
		Run("wait 0.1");
		Assert.Equal("Gameplay", SceneName);
	}

	[Fact]
	public void InterludeStaysWithNoLevelChosen()
	{
		// Loaded directly with no level chosen, the interlude shows an empty message and never
		// moves on.
		Tools.LoadScene("Interlude");
		Run("wait 4");
		Assert.Equal("Interlude", SceneName);
		Assert.Equal("", TextOf("Message"));
	}
}
