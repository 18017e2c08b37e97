/*
 * Checks the rules under the gameplay: throttle limits and steering helpers on the character
 * controller, the bots' field of view, which targets a skill accepts, and how a level places bots
 * into cells. Tests set values directly and read back the result, and the steering numbers use one
 * frame's motion as their unit. The spawning tests build MapAreaParameters by hand, using area
 * prefabs made from given locations.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
	[Fact]
	public void ThrottlesClampSnapToZeroAndAimAtTargets()
	{
		Play(NewLevel(0));
		AnyCharacterController Motion = Player.CharacterController;
		Vector3 Position = Player.transform.position, Forward = Player.transform.forward, Right = Player.transform.TransformDirection(1f, 0f, 0f);

		// Forward throttle is clamped to -1..2 and turn throttle to -1..1, and values as small as
		// 0.01 snap to 0.
		Motion.ForwardThrottle = 5f;
		Assert.Equal(2f, Motion.ForwardThrottle);
		Motion.ForwardThrottle = -3f;
		Assert.Equal(-1f, Motion.ForwardThrottle);
		Motion.ForwardThrottle = .01f;
		Assert.Equal(0f, Motion.ForwardThrottle);
		Motion.TurnThrottle = -4f;
		Assert.Equal(-1f, Motion.TurnThrottle);
		Motion.TurnThrottle = -.005f;
		Assert.Equal(0f, Motion.TurnThrottle);

		// One frame turns 2.4 degrees at full throttle and moves 0.12 m at the maximum speed.
		Assert.True(Motion.SetTurnThrottleToLookAt(Position + Right * 10f + Forward, out bool Completed));
		// A target 10 m to the right can't be faced in one frame, so the turn is full right and
		// Completed stays false.
		Assert.Equal(1f, Motion.TurnThrottle);
		Assert.False(Completed);
		Motion.SetTurnThrottleToLookAt(Position - Right * 10f + Forward);
		Assert.Equal(-1f, Motion.TurnThrottle);
		// A target 1.2 degrees off is half a frame's turn, so the throttle is 0.5.
		Motion.SetTurnThrottleToLookAt(Position + Quaternion.AngleAxis(1.2f, Vector3.up) * Forward * 10f);
		Assert.Equal(.5f, Motion.TurnThrottle, .001f);
		Assert.True(Motion.SetTurnThrottleToLookAt(Position + Forward * 10f, out Completed));
		Assert.True(Completed);
		// With true the controller turns its back to the point, so a point straight ahead needs a
		// full turn, and a point 1.2 degrees off straight behind needs 0.5.
		Motion.SetTurnThrottleToLookAt(Position + Forward * 10f, true);
		Assert.Equal(1f, Mathf.Abs(Motion.TurnThrottle));

		// A point 10 m ahead needs the full forward throttle of 2, while 0.06 m is half of one
		// frame's 0.12 m, so the throttle is 0.5.
		Assert.True(Motion.SetForwardThrottleToReach(Position + Forward * 10f, out Completed));
		Assert.Equal(2f, Motion.ForwardThrottle);
		Assert.False(Completed);
		Motion.SetForwardThrottleToReach(Position + Forward * .06f);
		Assert.Equal(.5f, Motion.ForwardThrottle, .001f);
		// The move counts as done even though the point is 3 m up, so only the 0.5 m ground
		// distance is compared with the 1 m radius.
		Assert.True(Motion.SetForwardThrottleToReach(Position + Forward * .5f + Vector3.up * 3f, out Completed, 1f));
		Assert.Equal(0f, Motion.ForwardThrottle);
		Assert.True(Completed);

		// Backward flight faces the point and reverses at -1, so it turns right toward a point on
		// the right; forward flight turns away and moves at 1, so a point straight behind needs no
		// turn.
		Assert.True(Motion.SetBackwardThrottleToFlee(Position + Right * 10f, out Completed));
		Assert.Equal(-1f, Motion.ForwardThrottle);
		Assert.Equal(1f, Motion.TurnThrottle);
		Assert.False(Completed);
		Motion.SetForwardThrottleToFlee(Position + Right * 10f);
		Assert.Equal(1f, Motion.ForwardThrottle);
		Assert.Equal(-1f, Motion.TurnThrottle);
		Motion.SetForwardThrottleToFlee(Position - Forward * 10f);
		Assert.Equal(0f, Motion.TurnThrottle);
		Motion.SetTurnThrottleToLookAt(Position - Quaternion.AngleAxis(1.2f, Vector3.up) * Forward * 10f, true);
		Assert.Equal(.5f, Motion.TurnThrottle, .001f);
	}

	[Fact]
	public void BotsSeeWithinTheirDistanceAndAnglesWidenedByTheTargetRadiusUnlessSomethingStandsBetween()
	{
		Play(NewPair(), true);
		BotController Near = Bots[0], Far = Bots[1];
		// The target is the centre of the player's capsule, 1 m up, with a 0.5 m radius.
		Vector3 InView(BotController Bot, float Angle, float Distance, float Height = 0f)
		{
			Vector3 Eye = Bot.FovSource.position;
			return new Vector3(Eye.x, Height, Eye.z) + Quaternion.AngleAxis(Angle, Vector3.up) * Bot.transform.forward * Distance;
		}
		void AssertSeen(BotController Bot, Vector3 Position, bool IsSeen)
		{
			// One frame after the player moves, a bot that sees the player turns Suspect, and one
			// that doesn't stays Calm.
			PlaceAt(Player, Position);
			Run("wait 0.02");
			Assert.Equal(IsSeen ? BotController.AlertState.Suspect : BotController.AlertState.Calm, Bot.CurrentState);
		}

		// For Near, a point 8.6 m ahead is out of range, a point behind is unseen, 56 degrees is
		// outside the widened cone while 50 is inside, and a player raised 5 m is unseen.
		AssertSeen(Near, InView(Near, 0f, 8.6f), false);
		AssertSeen(Near, InView(Near, 180f, 3f), false);
		AssertSeen(Near, InView(Near, 56f, 4f), false);
		AssertSeen(Near, InView(Near, 0f, 3f, 5f), false);
		// A character controller 2 m ahead hides the player at 5 m; it is destroyed so that the
		// later checks have a clear line.
		var Blocker = new GameObject("Blocker").AddComponent<CharacterController>();
		PlaceAt(Blocker, InView(Near, 0f, 2f));
		AssertSeen(Near, InView(Near, 0f, 5f), false);
		Object.Destroy(Blocker.gameObject);
		AssertSeen(Near, InView(Near, 50f, 4f), true);
		// Far still sees the player at 8.4 m.
		AssertSeen(Far, InView(Far, 0f, 8.4f), true);
	}

	[Fact]
	public void SkillsApplyBySelfPlayerAndBotCases()
	{
		Play(NewPair());
		EntityController A = Bots[0].Entity, B = Bots[1].Entity;
		Skill Gun = Assets.EnergyGun;
		Skill NewSkill(Skill.TargetType Types) => new Skill { _TargetTypes = Types };

		// The energy gun needs both a user and a target, rejects its own user and another bot, and
		// accepts a player and a bot in either order; a skill with target type None applies with
		// no target.
		Assert.False(Gun.IsApplicable(null, A));
		Assert.False(Gun.IsApplicable(A));
		Assert.True(NewSkill(Skill.TargetType.None).IsApplicable(A));
		Assert.False(Gun.IsApplicable(A, A));
		Assert.True(NewSkill(Skill.TargetType.Self).IsApplicable(A, A));
		Assert.True(Gun.IsApplicable(Player, A));
		Assert.False(NewSkill(Skill.TargetType.Player).IsApplicable(Player, A));
		Assert.True(Gun.IsApplicable(A, Player));
		Assert.False(Gun.IsApplicable(A, B));
		Assert.True(NewSkill(Skill.TargetType.OtherBot).IsApplicable(A, B));
		// None is never a valid target type, even for a skill whose target types are None.
		Assert.False(NewSkill(Skill.TargetType.None).IsTargetTypeValid(Skill.TargetType.None));
	}

	[Fact]
	public void SpawningFailsWithoutAreasAndSkipsCellsWhoseLocationsAreTaken()
	{
		// With no spawnable areas, SpawnMapArea returns null.
		Assert.Null(new MapAreaParameters { _SpawnableAreas = new MapAreaController[0] }.SpawnMapArea());

		// Five bots are asked for and only three locations exist, so full cells are dropped and the
		// second bot type finds no cell left.
		Vector3[] Locations = { new Vector3(5f, 0f, 0f), new Vector3(5f, 0f, 3f), new Vector3(-5f, 0f, 0f) };
		var Info = new MapAreaParameters.BotSpawningInfo { Prefab = Assets.BotPrefab, MinimumCount = 5, MaximumCount = 5 };
		var Level = new MapAreaParameters
		{
			_SpawnableAreas = new[] { Assets.NewMapAreaPrefab("Crowded Area", new[] { Locations[0], Locations[1] }, new[] { Locations[2] }) },
			_SpawnableBots = new[] { Info, Info }
		};
		// The name passed in becomes the spawned area's name, and the three bots stand on exactly
		// the three locations, both lists being sorted by z and then x.
		Assert.Equal("Spawned", Level.SpawnMapArea("Spawned").name);
		Assert.Equal(Locations.OrderBy(Location => Location.z).ThenBy(Location => Location.x), Bots.Select(Bot => Bot.transform.position).OrderBy(Location => Location.z).ThenBy(Location => Location.x));

		// The second type finds the first cell taken by the first type and tries the next cell.
		Level._SpawnableAreas = new[] { Assets.NewMapAreaPrefab("Single Cells", new[] { Locations[0] }, new[] { Locations[1] }, new[] { Locations[2] }) };
		Level._SpawnableBots = new[] { Info, Info };
		// The first type takes one cell and the second takes the two cells left; Bots still holds
		// the three bots from the first spawn, so six exist in all.
		Level._SpawnableBots[0].MinimumCount = Level._SpawnableBots[0].MaximumCount = 1;
		Level._SpawnableBots[1].MinimumCount = Level._SpawnableBots[1].MaximumCount = 2;
		Level.SpawnMapArea();
		Assert.Equal(6, Bots.Length);
	}
}
