/*
 * Drives the game through scripted input commands and checks the results against literal numbers:
 * level spawning, player walking and boosting, camera placement, bot detection and firing, damage
 * scaling and the HUD. Each test starts a level through Play with NewLevel or the New game button.
 * It then advances time with Run commands such as wait, axis, hold and release, and reads state
 * back through Player, Bots, Find and TextOf. Because the expected values are fixed numbers,
 * changing a speed, range or rate in the game needs the matching number changed here.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameplayTests : GameTest
{
	/// <summary>
	/// Reads a HUD label such as "42.0 %" as 42; the invariant culture makes the decimal point
	/// parse the same under every machine locale.
	/// </summary>
	private static float Percent(string Name) => float.Parse(TextOf(Name).Replace(" %", ""), CultureInfo.InvariantCulture);

	[Fact]
	public void TheInterludeSpawnsLevel1AndNoChosenLevelUsesTheDefaultSettings()
	{
		// The three-second wait lets the interlude hand over to the gameplay scene before the
		// level is inspected.
		Run("click New game", "wait 3");
		Assert.NotNull(Find<MapAreaController>("Level 1 Area"));
		// Gathers every spawning location of every cell so that each bot can be checked to stand
		// exactly on one of them.
		Vector3[] Locations = Find<MapAreaController>("Level 1 Area").Cells.SelectMany(Cell => Cell.BotSpawningLocations).Select(Location => Location.position).ToArray();
		Assert.InRange(Bots.Length, 2, 3);
		// Counting distinct positions shows that no two bots share a location.
		Assert.Equal(Bots.Length, Bots.Select(Bot => Bot.transform.position).Distinct().Count());
		Assert.All(Bots, Bot => Assert.Contains(Bot.transform.position, Locations));
		Assert.All(Bots, Bot => Assert.Matches(new Regex(@"^R000:000:\d{3}/Bot$"), Bot.name));

		// Clearing the chosen level and reloading the scene shows that gameplay falls back to the
		// Level 1 area.
		Global.Instance.CurrentMapAreaParameters = null;
		Tools.LoadScene("Gameplay");
		Run("wait 0.02");
		Assert.NotNull(Find<MapAreaController>("Level 1 Area"));
	}

	[Fact]
	public void ThePlayerCharacterWalksTurnsAndBoostsWhileTheChargeLasts()
	{
		Play(NewLevel(0));
		Assert.True(Player.IsDefaultPlayerCharacter);
		Assert.Equal(Vector3.zero, Player.transform.position);

		float Heading = Player.transform.eulerAngles.y;
		// Half a second at full turn throttle turns 60 degrees, so the turn rate is 120 degrees
		// per second; the modulo keeps the expected heading in the 0 to 360 range that eulerAngles
		// reports.
		Run("axis 1 Turn Left/Right", "wait 0.5", "axis 0 Turn Left/Right");
		Assert.Equal((Heading + 60f) % 360f, Player.transform.eulerAngles.y, .01f);

		Vector3 Forward = Player.transform.forward;
		Run("axis 1 Move Forward/Backward", "wait 1");
		// One second at throttle 1 moves 3 m along the heading, so the base speed is 3 m/s.
		Assert.Equal(3f, Vector3.Dot(Player.transform.position, Forward), .001f);

		float Charge = Percent("Boost Value");
		Vector3 Start = Player.transform.position;
		// Boosting still runs at throttle 1, yet covers 3 m in half a second, which is 6 m/s or
		// double speed; the charge drops 10 points in that half second, a drain of 20 per second.
		Run("hold Boost motion speed", "wait 0.5", "release Boost motion speed", "axis 0 Move Forward/Backward");
		Assert.Equal(3f, (Player.transform.position - Start).magnitude, .001f);
		Assert.Equal(Charge - 10f, Percent("Boost Value"), .11f);

		// Idle charge refills 10 points per second, so ten more seconds is enough to reach the cap
		// shown as 100.0 %.
		Charge = Percent("Boost Value");
		Run("wait 1");
		Assert.Equal(Charge + 10f, Percent("Boost Value"), .11f);
		Run("wait 10");
		Assert.Equal("100.0 %", TextOf("Boost Value"));
	}

	[Fact]
	public void TheCameraFollowsBehindAndAboveLookingAtTheCameraTarget()
	{
		Play(NewLevel(0));
		// Moving and turning for a second puts the player in a general pose, so the camera checks
		// don't rest on the starting one.
		Run("axis 1 Move Forward/Backward", "axis 0.5 Turn Left/Right", "wait 1");
		Transform Camera = CameraController.Instance.transform, Target = Player.CameraTarget;
		Vector3 Offset = Camera.position - Target.position;
		// The camera sits 4 m from the target and is raised 25 degrees, so its height above the
		// target is 4 × sin 25° ≈ 1.69 m.
		Assert.Equal(4f, Offset.magnitude, .001f);
		Assert.Equal(4f * Mathf.Sin(25f * Mathf.Deg2Rad), Offset.y, .001f);
		// A negative dot product with the player's forward means the camera is behind the player.
		Assert.True(Vector3.Dot(Offset, Player.transform.forward) < 0f);
		Assert.True(Vector3.Angle(Camera.forward, Target.position - Camera.position) < .1f);
	}

	[Fact]
	public void ABotThatSeesThePlayerGetsSuspectThenAlertComesInRangeAndFires()
	{
		Play(NewLevel(1, new Vector3(0f, 0f, 20f)));
		BotController Bot = Bots.Single();
		Light StateLight = Bot._StateLights[0];
		Assert.Equal(Color.green, StateLight.color);
		var Gun = (SkillController_EnergyGun) Bot.Entity.Skills.Single();
		var Charges = new List<float>();
		// The event is static and reports the charge of any energy gun; here only one bot exists,
		// so every value comes from this gun.
		SkillController_EnergyGun.OnPowerChargeChanged += (Skill, Charge) => Charges.Add(Charge);

		PlaceAt(Player, Bot.transform.position + Bot.transform.forward * 7.5f);
		// Within 0.1 s the bot must leave Calm and land in Suspect with a yellow light, and within
		// 1 s more it must be Alert with a red light.
		Assert.True(RunUntil(() => Bot.CurrentState != BotController.AlertState.Calm, .1f));
		Assert.Equal(BotController.AlertState.Suspect, Bot.CurrentState);
		Assert.Equal(Color.yellow, StateLight.color);
		Assert.True(RunUntil(() => Bot.CurrentState == BotController.AlertState.Alert, 1f));
		Assert.Equal(Color.red, StateLight.color);

		Assert.True(RunUntil(() => Player.Health < 100f, 10f));
		Vector3 ToPlayer = Player.transform.position - Gun.transform.position;
		// Flattening y compares only the ground distance with the gun's hit range.
		ToPlayer.y = 0f;
		Assert.InRange(ToPlayer.magnitude, Gun.MinimumDistanceToHit, Gun.MaximumDistanceToHit);
		Assert.True(Vector3.Angle(Bot.transform.forward, ToPlayer) < 10f);
		// Firing empties the charge, so the last two reported values must be full (1) and then 0.
		Assert.Equal(0f, Gun.PowerCharge);
		Assert.Equal(new[] { 1f, 0f }, Charges.Skip(Charges.Count - 2));
		float Burst = 100f - Player.Health;
		// One burst takes between 5 and 20 health; half a second later more damage has landed, and
		// the gun starts recharging within 3 s.
		Assert.InRange(Burst, 5f, 20f);

		Run("wait 0.5");
		Assert.True(100f - Player.Health > Burst);
		Assert.True(RunUntil(() => Gun.PowerCharge > 0f, 3f));
	}

	[Fact]
	public void ABotWithTwoGunsOfEqualRangeStillComesInRange()
	{
		// Gives the shared bot prefab two copies of its first slot, so both guns have equal range;
		// the finally block restores the prefab so that later tests spawn normal bots.
		var BotEntity = Assets.BotPrefab.GetComponent<EntityController>();
		EntityController.SkillSlot[] Slots = BotEntity._SkillSlots;
		BotEntity._SkillSlots = new[] { Slots[0], Slots[0] };
		try
		{
			Play(NewLevel(1, new Vector3(0f, 0f, 20f)));
			BotController Bot = Bots.Single();
			Assert.Equal(2, Bot.Entity.Skills.Count());
			PlaceAt(Player, Bot.transform.position + Bot.transform.forward * 7.5f);
			// The player must still be hit, which shows that two guns with equal range don't stop
			// the bot from closing in.
			Assert.True(RunUntil(() => Player.Health < 100f, 10f));
		}
		finally
		{
			BotEntity._SkillSlots = Slots;
		}
	}

	[Fact]
	public void DamageRegenerationHealthScalingAndDeath()
	{
		Play(NewLevel(1, new Vector3(0f, 0f, 20f)));
		EntityController Character = Player, Bot = Bots.Single().Entity;
		Character.TakeDamage(50f);
		Assert.Equal(50f, Character.Health);
		// At half health the speeds scale by 0.75: 3 m/s becomes 2.25, throttle 1.5 gives 3.375,
		// throttle -1 gives -1.125 (a 1.5 m/s backward speed), and 120 degrees per second becomes
		// 90.
		Assert.Equal(2.25f, Character.Provider.GetForwardSpeed(new AnyCharacterController.MotionState(1f, 0f)), .0001f);
		Assert.Equal(3.375f, Character.Provider.GetForwardSpeed(new AnyCharacterController.MotionState(1.5f, 0f)), .0001f);
		Assert.Equal(-1.125f, Character.Provider.GetForwardSpeed(new AnyCharacterController.MotionState(-1f, 0f)), .0001f);
		Assert.Equal(90f, Character.Provider.GetAngularSpeed(new AnyCharacterController.MotionState(0f, 1f)), .0001f);
		Assert.Equal(7, Character.Provider.SecurityHackingLevel);

		// Health regenerates 1 point per second, and the HUD shows it with one decimal.
		Run("wait 1");
		Assert.Equal(51f, Character.Health, .001f);
		Assert.Equal("51.0 %", TextOf("Health Value"));

		ISkillController Gun = Bot.Skills.Single();
		// At 75 health the bot's gun is scaled too: range 4.5, damage 15, reload 0.3, while the
		// minimum distance stays at 1.
		Bot.TakeDamage(25f);
		Assert.Equal(4.5f, Gun.MaximumDistanceToHit, .0001f);
		Assert.Equal(1f, Gun.MinimumDistanceToHit);
		Assert.Equal(15f, Gun.MaximumDamageOnHit, .0001f);
		Assert.Equal(.3f, Gun.MaximumReloadSpeed, .0001f);

		// Overkill damage destroys the player; one frame later the Unity object compares equal to
		// null and Player returns null.
		Character.TakeDamage(1000f);
		Run("wait 0.02");
		Assert.True(Character == null);
		Assert.Null(Player);
		Assert.Equal("dead", TextOf("Health Value"));
		Assert.True(Find<Image>("Game Over Panel").gameObject.activeSelf);
		Assert.False(Find<Image>("Victory Panel").gameObject.activeSelf);
	}

	[Fact]
	public void TheHudShowsTheValuesTheScriptsSend()
	{
		Play(NewLevel(0));
		Run("wait 1");
		// One second in, the boost reads 10 to 12 points, which fits the refill of 10 per second
		// from an empty start.
		Assert.Equal("100.0 %", TextOf("Health Value"));
		Assert.InRange(Percent("Boost Value"), 10f, 12f);
		// With no hack, control or skills, those labels read none or stay empty, and their panels
		// use the disabled color; only the boost panel uses the enabled one.
		Assert.Equal("none", TextOf("Hack Value"));
		Assert.Equal("none", TextOf("Control Value"));
		Assert.Equal("", TextOf("Skill Name 1") + TextOf("Skill Value 1") + TextOf("Skill Name 2") + TextOf("Skill Value 2"));
		PlayerUIController Hud = Find<PlayerUIController>("HUD");
		Assert.Equal(Hud._EnabledSkillPanelColor, Find<Image>("Boost Panel").color);
		foreach (string Panel in new[] { "Hack Panel", "Control Panel", "Skill Panel 1", "Skill Panel 2" })
			Assert.Equal(Hud._DisabledSkillPanelColor, Find<Image>(Panel).color);
	}
}
