/*
 * Tests how the player takes control of a bot by hacking it, how that control ends, how the
 * controlled bot's energy gun fires, how losing every bot ends a level, and how Cancel and the
 * pass-through move between levels. Most tests build a level with NewLevel or NewPair and open
 * Gameplay through Play with idle bots. They then drive frames with Run commands and RunUntil, and
 * check results through named HUD texts and panel colours. TakeBot holds Hack at a bot's hacking
 * spot until the player's entity is that bot.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ControlTests : GameTest
{
	private static Color PanelColor(string Name) => Find<Image>(Name).color;

	[Fact]
	public void HackingFromBehindTakesControlOfTheBot()
	{
		Play(NewPair(), true);
		BotController Bot = Bots[0], Other = Bots[1];
		PlayerUIController Hud = Find<PlayerUIController>("HUD");
		EntityController Character = Player;
		Vector3 Spot = Bot.HackingSpots.First().position;

		PlaceAt(Player, Spot);
		Run("wait 0.02");
		Assert.Equal(Hud._EnabledSkillPanelColor, PanelColor("Hack Panel"));
		Vector3 OtherPosition = Other.transform.position;
		// Shifts Other by the gap between its body and its first hacking spot, so that spot lands
		// on Spot; with two spots there the Hack panel must show the disabled colour.
		PlaceAt(Other, Spot + (OtherPosition - Other.HackingSpots.First().position));
		Run("wait 0.02");
		Assert.Equal(Hud._DisabledSkillPanelColor, PanelColor("Hack Panel"));
		PlaceAt(Other, OtherPosition);

		Run("hold Hack", "wait 0.5");
		string Progress = TextOf("Hack Value");
		Run("wait 0.2");
		// Progress is read at 0.5 s and must still change by 0.7 s, so the hack is still under
		// way; the Calm check shows the bot was not alerted.
		Assert.EndsWith(" %", Progress);
		Assert.NotEqual(Progress, TextOf("Hack Value"));
		Assert.Equal(BotController.AlertState.Calm, Bot.CurrentState);
		// About 4.24 m away from the spot, the hack must stop: the value reads "none" and the
		// character is unchanged.
		PlaceAt(Player, Spot + new Vector3(3f, 0f, 3f));
		Run("wait 0.04");
		Assert.Equal("none", TextOf("Hack Value"));
		Assert.Equal(Hud._DisabledSkillPanelColor, PanelColor("Hack Panel"));
		Assert.Same(Character, Player);

		TakeBot(Bot);
		Run("wait 0.02");
		// The stub's == treats a destroyed object as null, so this checks that the default
		// character was destroyed.
		Assert.True(Character == null);
		Assert.Null(Bot.Entity.GetComponent<BotController>());
		Assert.Equal(Color.white, Bot._StateLights[0].color);
		Assert.Equal("100.0 %", TextOf("Health Value"));
		Assert.Equal("Energy Gun", TextOf("Skill Name 1"));
		Assert.EndsWith(" %", TextOf("Skill Value 1"));
		// The control value reads like "25.0 s"; the suffix is stripped before parsing.
		Assert.InRange(float.Parse(TextOf("Control Value").Replace(" s", "")), 19f, 30f);
		Assert.Equal(Hud._EnabledSkillPanelColor, PanelColor("Control Panel"));
		Vector3 CameraOffset = CameraController.Instance.transform.position - Player.CameraTarget.position;
		Assert.Equal(4f, CameraOffset.magnitude, .001f);
		// A negative dot product with the forward vector puts the camera behind the bot.
		Assert.True(Vector3.Dot(CameraOffset, Player.transform.forward) < 0f);
	}

	[Fact]
	public void ControlEndsWhenTheTimeRunsOutOrTheBotDies()
	{
		Play(NewPair(), true);
		Assert.True(float.IsNaN(PlayerController.Instance.RemainingEntityControlTime));
		float Shortest = float.MaxValue;
		// Keeps the smallest remaining time reported, to show the countdown got within one frame
		// of zero.
		PlayerController.OnEntityControlProgress += (Player, Entity, RemainingTime) => Shortest = Mathf.Min(Shortest, RemainingTime);

		BotController First = Bots[0], Second = Bots[1];
		void AssertTheCharacterReplaces(EntityController Entity, Vector3 Position, float Heading)
		{
			Assert.True(Entity == null);
			Assert.True(Player.IsDefaultPlayerCharacter);
			Assert.Equal(Position, Player.transform.position);
			Assert.Equal(Heading, Player.transform.eulerAngles.y, .01f);
			Assert.Equal("none", TextOf("Control Value"));
			Assert.True(float.IsNaN(PlayerController.Instance.RemainingEntityControlTime));
		}

		EntityController Entity = First.Entity;
		TakeBot(First);
		Vector3 Position = Entity.transform.position;
		float Heading = Entity.transform.eulerAngles.y;
		// 31 s allows 1550 frames, more than the 30 s upper bound on control time checked in the
		// hacking test.
		Assert.True(RunUntil(() => Player.IsDefaultPlayerCharacter, 31f));
		AssertTheCharacterReplaces(Entity, Position, Heading);
		Assert.InRange(Shortest, 0f, .02f);

		Entity = Second.Entity;
		TakeBot(Second);
		Position = Entity.transform.position;
		Heading = Entity.transform.eulerAngles.y;
		// A lethal hit must end control at once, well before the time runs out.
		Entity.TakeDamage(1000f);
		Run("wait 0.04");
		AssertTheCharacterReplaces(Entity, Position, Heading);
	}

	[Fact]
	public void TheControlledBotsGunFiresWhenChargedAndInRangeAndDestroyingTheLastBotIsAVictory()
	{
		Play(NewPair(), true);
		BotController Shooter = Bots[0], Target = Bots[1];
		EntityController TargetEntity = Target.Entity;
		TakeBot(Shooter);
		var Gun = (SkillController_EnergyGun) Player.Skills.Single();
		PlaceAt(Target, Player.transform.position + Player.transform.forward * 4f);
		// The target is 4 m straight ahead of the shooter and faces the same way.
		Target.transform.rotation = Player.transform.rotation;

		Assert.True(RunUntil(() => Gun.IsReady, 10f));
		Assert.Equal("100.0 %", TextOf("Skill Value 1"));
		Run("hold Use Skill [1]", "wait 0.04");
		Assert.True(TargetEntity.Health < 50f);
		Assert.Equal("0.0 %", TextOf("Skill Value 1"));
		// Up to 1000 frames for the target to die; the charge must then start refilling.
		Assert.True(RunUntil(() => TargetEntity == null, 20f));
		Assert.True(Find<Image>("Victory Panel").gameObject.activeSelf);
		Assert.NotEqual("0.0 %", TextOf("Skill Value 1"));
	}

	[Fact]
	public void TheEnergyGunRefusesWhenNotChargedOutOfRangeOrNotApplicable()
	{
		Play(NewPair(), true);
		BotController Shooter = Bots[0], Target = Bots[1];
		TakeBot(Shooter);
		var Gun = (SkillController_EnergyGun) Player.Skills.Single();
		Vector3 Ahead = Player.transform.forward;
		PlaceAt(Target, Gun.transform.position + Ahead * 3f);

		Assert.True(RunUntil(() => Gun.IsReady, 10f));
		// Using the gun on its own holder, or with no target, is refused even when charged.
		Assert.False(Gun.Use(Player));
		Assert.False(Gun.Use());
		PlaceAt(Target, Gun.transform.position + Ahead * .5f);
		Assert.False(Gun.Use(Target.Entity));
		// Distances are taken from the gun: 0.5 m and 6.5 m are refused, while 3 m is accepted.
		PlaceAt(Target, Gun.transform.position + Ahead * 6.5f);
		Assert.False(Gun.Use(Target.Entity));
		PlaceAt(Target, Gun.transform.position + Ahead * 3f);
		Assert.True(Gun.Use(Target.Entity));
		Assert.False(Gun.IsReady);
		// One shot empties the charge, so a second Use right away is refused.
		Assert.False(Gun.Use(Target.Entity));
		Assert.True(Target.Entity.Health < 50f);
	}

	[Fact]
	public void TakingTheLastBotIsAVictory()
	{
		Play(NewLevel(1, new Vector3(0f, 0f, 20f)), true);
		// Taking control of the only bot counts as a victory, even though the bot is never
		// destroyed.
		TakeBot(Bots.Single());
		Assert.True(Find<Image>("Victory Panel").gameObject.activeSelf);
		Assert.False(Find<Image>("Game Over Panel").gameObject.activeSelf);
	}

	[Fact]
	public void CancelGoesToTheNextLevelAfterAVictoryAndToTheMenuAfterTheLastOrAGameOver()
	{
		void WinTheLevel()
		{
			foreach (BotController Bot in Bots)
				Object.Destroy(Bot.gameObject);
			// Destroy waits for the end of the frame, so one frame passes before Cancel. A release
			// makes GetButtonUp true only for the next frame, which the last wait covers.
			Run("wait 0.02", "hold Cancel", "release Cancel", "wait 0.02");
		}

		Run("click New game", "wait 3.1");
		// Cancel in the middle of a level must leave the player in Gameplay.
		Run("hold Cancel", "release Cancel", "wait 0.02");
		Assert.Equal("Gameplay", SceneName);
		WinTheLevel();
		Assert.Equal("Interlude", SceneName);
		Assert.Equal("Entering into LEVEL 2", TextOf("Message"));
		Run("wait 3.1");
		Assert.NotNull(Find<MapAreaController>("Level 2 Area"));

		Player.TakeDamage(1000f);
		Run("wait 0.04", "hold Cancel", "release Cancel", "wait 0.02");
		// After a game over, Cancel returns to the menu with Continue still offered.
		Assert.Equal("Main menu", SceneName);
		Assert.True(Find<Button>("Continue").interactable);
		Run("click Continue", "wait 3.1");
		Assert.NotNull(Find<MapAreaController>("Level 2 Area"));
		WinTheLevel();
		// Level 2 is the last one here: winning it leads to the menu and Continue is withdrawn.
		Assert.Equal("Main menu", SceneName);
		Assert.False(Find<Button>("Continue").interactable);
	}

	[Fact]
	public void ThePassThroughHandlesNoLevelsAContinueOutOfRangeAndSteppingPastTheLastLevel()
	{
		// With an empty level list, every entry point gives null.
		var Empty = new GameplayPassThrough { _Levels = new MapAreaParameters[0] };
		Assert.Null(Empty.StartNewGame());
		Assert.False(Empty.IsContinueGameAvailable);
		Assert.Null(Empty.ContinueGame());
		Assert.Null(Empty.GoToNextLevel());

		GameplayPassThrough Levels = Assets.PassThrough;
		Global.Instance.FirstUnfinishedLevel = 5;
		Assert.False(Levels.IsContinueGameAvailable);
		// A first unfinished level past the list disables Continue, and continuing falls back to
		// the first level at index 0.
		Assert.Same(Assets.Level1, Levels.ContinueGame());
		Assert.Equal(0, Global.Instance.CurrentLevel);

		Global.Instance.CurrentLevel = 1;
		Global.Instance.FirstUnfinishedLevel = 1;
		// Stepping past the last level gives null, yet still advances both counters to 2.
		Assert.Null(Levels.GoToNextLevel());
		Assert.Equal(2, Global.Instance.FirstUnfinishedLevel);
		Assert.Null(Levels.GoToNextLevel());
		Assert.Equal(2, Global.Instance.CurrentLevel);
	}
}
