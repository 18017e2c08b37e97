/*
 * Register is the entry point. Its first call runs Build, which makes the inactive prefab root and
 * then fills the static properties, and every call registers PassThrough under c_PassThroughPath.
 * The order inside Build matters because later steps read earlier results: the gun prefab becomes
 * the EnergyGun skill's controller, that skill fills the bot's only skill slot, and BotPrefab must
 * be set before NewLevel copies it into each level. NewPrefab and NewChild place every prefab
 * object under s_PrefabRoot, so all of them count as inactive in the hierarchy.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds in code what the project's assets and prefabs would hold, and registers with Resources
/// the asset that the scripts load. Prefabs are kept out of play under an inactive root that
/// DontDestroyOnLoad keeps, so they never wake while their clones do.
/// </summary>
public static class Assets
{
	/// <summary>
	/// Register passes PassThrough to Resources.Register under this exact key, so any lookup must
	/// use the same string.
	/// </summary>
	public const string c_PassThroughPath = "Global/The Gameplay Pass Through";

	/// <summary>
	/// Null until the first Build. Register tests this null to decide whether to build, so the
	/// assets are made once per process. NewPrefab parents under it, so it must be set before any
	/// prefab is made.
	/// </summary>
	private static GameObject s_PrefabRoot;

	#region ASSETS
	/// <summary>
	/// Build sets each of these and nothing else does, so all of them stay null until Register has
	/// run once.
	/// </summary>
	public static MotionParameters PlayerMotion { get; private set; }
	public static LifeParameters PlayerLife { get; private set; }
	public static MotionParameters BotMotion { get; private set; }
	public static LifeParameters BotLife { get; private set; }
	public static BotParameters BotParameters { get; private set; }
	public static WeaponParameters EnergyGunParameters { get; private set; }
	public static Skill EnergyGun { get; private set; }
	public static MapAreaParameters Level1 { get; private set; }
	public static MapAreaParameters Level2 { get; private set; }
	public static GameplayPassThrough PassThrough { get; private set; }
	public static GameplaySettings DefaultSettings { get; private set; }
	#endregion

	#region PREFABS
	/// <summary>
	/// These are components on the inactive prefab objects, not on live scene objects.
	/// </summary>
	public static EntityController DefaultPlayerCharacterPrefab { get; private set; }
	public static BotController BotPrefab { get; private set; }
	#endregion

	/// <summary>
	/// Builds the assets and prefabs once, then registers the level list.
	/// </summary>
	public static void Register()
	{
		// Host.Start calls Register on every start, so only the first call builds and later calls
		// only register again.
		if (s_PrefabRoot == null)
			Build();
		// This runs on every call, not only the first, so the pass-through is registered again
		// even when the assets already exist.
		Resources.Register(c_PassThroughPath, PassThrough);
	}

	private static void Build()
	{
		s_PrefabRoot = new GameObject("Prefabs");
		// This must happen before the first NewPrefab. AddComponent wakes a behaviour at once when
		// its object is active in the hierarchy, so an active root would run the Awake of every
		// component added below.
		s_PrefabRoot.SetActive(false);
		Object.DontDestroyOnLoad(s_PrefabRoot);

		PlayerMotion = new MotionParameters { name = "Player Motion", _WalkBackwardSpeed = 1.5f, _WalkForwardSpeed = 3f, _RunForwardSpeed = 6f, _AngularSpeed = 120f };
		PlayerLife = new LifeParameters { name = "Player Life", _MaximumHealth = 100f, _HealthRegenerationSpeed = 1f, _SecurityHackingLevel = 10 };
		BotMotion = new MotionParameters { name = "Bot Motion", _WalkBackwardSpeed = 1f, _WalkForwardSpeed = 2f, _RunForwardSpeed = 4f, _AngularSpeed = 90f };
		// Only the bot's life sets a control duration range, from 20 to 30 s; the player's life
		// leaves those fields at their defaults. The bot is also slower than the player: it walks
		// forward at 2 and runs at 4, against 3 and 6.
		BotLife = new LifeParameters { name = "Bot Life", _MaximumHealth = 50f, _HealthRegenerationSpeed = .5f, _SecurityHackingLevel = 2, _MinimumControlDuration = 20f, _MaximumControlDuration = 30f };
		BotParameters = new BotParameters
		{
			name = "Bot Parameters",
			_HorizontalAngle = 90f, _VerticalAngle = 60f, _MaximumDistance = 8f,
			_DoNothingChance = .4f, _DoNothingMinimumDuration = 2f, _DoNothingMaximumDuration = 4f,
			_MoveOnceChance = .3f, _MoveOnceMinimumDuration = 1f, _MoveOnceMaximumDuration = 3f, _MoveOnceMinimumThrottle = .3f, _MoveOnceMaximumThrottle = .6f,
			_TurnOnceMinimumAngle = 30f, _TurnOnceMaximumAngle = 120f,
			_ScanAreaMinimumDuration = 4f, _ScanAreaMaximumDuration = 8f, _ScanAreaMinimumThrottle = .3f, _ScanAreaMaximumThrottle = .8f,
			_ScanAreaMinimumStepDuration = .5f, _ScanAreaMaximumStepDuration = 1.5f
		};
		EnergyGunParameters = new WeaponParameters
		{
			name = "Energy Gun Parameters",
			_MinimumDistanceToHit = 1f, _MaximumDistanceToHit = 6f,
			_MinimumDamageOnHit = 10f, _MaximumDamageOnHit = 20f,
			_MinimumHitDuration = 1f, _MaximumHitDuration = 2f,
			_MinimumDamagePerSecond = 5f, _MaximumDamagePerSecond = 10f,
			_MinimumReloadSpeed = .2f, _MaximumReloadSpeed = .4f,
			_EfficiencyLossOnDistanceToHit = .5f, _EfficiencyLossOnHitDuration = .5f, _EfficiencyLossOnAnyDamage = .5f, _EfficiencyLossOnReload = .5f
		};

		var Gun = NewPrefab("Energy Gun");
		// The gun prefab is built before the skill because the Skill keeps this controller as its
		// SkillControllerPrefab.
		var GunController = Gun.AddComponent<SkillController_EnergyGun>();
		GunController._Parameters = EnergyGunParameters;
		// The LineRenderer goes on the Energy Beam child, not on the gun object itself.
		NewChild(Gun, "Energy Beam", Vector3.zero).AddComponent<LineRenderer>();
		EnergyGun = new Skill
		{
			name = "Energy Gun", _Name = "Energy Gun", _Description = "Fires an energy beam that burns its target.",
			_TargetTypes = Skill.TargetType.Player | Skill.TargetType.EnemyBot, SkillControllerPrefab = GunController
		};

		var Character = NewPrefab("Default Player Character");
		DefaultPlayerCharacterPrefab = NewEntity(Character, PlayerMotion, PlayerLife);
		// The player character gets an empty slot array rather than null, so it starts with no
		// skill; only the bot gets the energy gun.
		DefaultPlayerCharacterPrefab._SkillSlots = new EntityController.SkillSlot[0];

		var Bot = NewPrefab("Bot");
		var BotEntity = NewEntity(Bot, BotMotion, BotLife);
		// There is one slot. It fires from a Gun Mount child 1.2 up and .6 forward of the bot's
		// origin and offers only EnergyGun.
		BotEntity._SkillSlots = new[] { new EntityController.SkillSlot { Source = NewChild(Bot, "Gun Mount", new Vector3(0f, 1.2f, .6f)).transform, AvailableSkills = new[] { EnergyGun } } };
		// NewEntity has already put AnyCharacterController and EntityController on Bot, so
		// BotController shares the object with the entity.
		BotPrefab = Bot.AddComponent<BotController>();
		BotPrefab._Parameters = BotParameters;
		BotPrefab._TransformOfFovSource = NewChild(Bot, "FOV Source", new Vector3(0f, 1.7f, .3f)).transform;
		// The hacking spot sits one unit behind the bot's origin (z = -1), which matches the help
		// text's spot behind a bot.
		BotPrefab._HackingSpots = new[] { NewChild(Bot, "Hacking Spot", new Vector3(0f, 0f, -1f)).transform };
		BotPrefab._StateLights = new[] { NewChild(Bot, "State Light", new Vector3(0f, 2f, 0f)).AddComponent<Light>() };

		Level1 = NewLevel("Level 1", 2, 3, new[] { new Vector3(10f, 0f, 4f), new Vector3(12f, 0f, 8f) }, new[] { new Vector3(-10f, 0f, 6f), new Vector3(-12f, 0f, 2f) }, new[] { new Vector3(0f, 0f, -12f), new Vector3(4f, 0f, -14f) });
		Level2 = NewLevel("Level 2", 3, 4, new[] { new Vector3(9f, 0f, 9f), new Vector3(13f, 0f, 5f) }, new[] { new Vector3(-9f, 0f, 9f), new Vector3(-13f, 0f, 5f) }, new[] { new Vector3(-6f, 0f, -12f), new Vector3(6f, 0f, -12f) });
		PassThrough = new GameplayPassThrough { name = "The Gameplay Pass Through", _Levels = new[] { Level1, Level2 } };
		// The default settings start on Level1, which is also the first entry of the
		// pass-through's level list.
		DefaultSettings = new GameplaySettings { name = "Current Gameplay Settings", MapAreaParameters = Level1 };
	}

	/// <summary>
	/// Both character components get the same MotionParameters, and AnyCharacterController is added
	/// before EntityController. The camera target child sits 1.6 above the origin.
	/// </summary>
	private static EntityController NewEntity(GameObject Prefab, MotionParameters Motion, LifeParameters Life)
	{
		Prefab.AddComponent<AnyCharacterController>()._DefaultMotion = Motion;
		var Entity = Prefab.AddComponent<EntityController>();
		Entity._MotionParameters = Motion;
		Entity._LifeParameters = Life;
		Entity._TransformOfCameraTarget = NewChild(Prefab, "Camera Target", new Vector3(0f, 1.6f, 0f)).transform;
		return Entity;
	}

	/// <summary>
	/// Each level gets its own area prefab named after the level plus " Area". It also gets a
	/// single spawning entry that copies BotPrefab as it is now, so BotPrefab must already be built
	/// or the entry holds null.
	/// </summary>
	private static MapAreaParameters NewLevel(string Name, int MinimumCount, int MaximumCount, params Vector3[][] CellLocations)
	{
		return new MapAreaParameters
		{
			name = Name,
			_SpawnableAreas = new[] { NewMapAreaPrefab(Name + " Area", CellLocations) },
			_SpawnableBots = new[] { new MapAreaParameters.BotSpawningInfo { Prefab = BotPrefab, MinimumCount = MinimumCount, MaximumCount = MaximumCount } }
		};
	}

	/// <summary>
	/// A map area prefab with one cell per array of bot spawning locations.
	/// </summary>
	public static MapAreaController NewMapAreaPrefab(string Name, params Vector3[][] CellLocations)
	{
		var Area = NewPrefab(Name);
		// Names count from 1. With two arrays the children are Cell 1 and Cell 2, and each cell
		// holds Bot Spawning Location 1, 2 and so on, one per Vector3.
		for (int CellIndex = 0; CellIndex < CellLocations.Length; CellIndex++)
		{
			var Cell = NewChild(Area, "Cell " + (CellIndex + 1), Vector3.zero);
			// Each location becomes a child of its cell at that local position, and the cell
			// controller gets the transforms in array order. An empty array gives a cell with no
			// spawning location.
			Cell.AddComponent<MapCellAreaController>()._BotSpawningLocations = CellLocations[CellIndex]
				.Select((Location, Index) => NewChild(Cell, "Bot Spawning Location " + (Index + 1), Location).transform).ToArray();
		}
		return Area.AddComponent<MapAreaController>();
	}

	/// <summary>
	/// The parent is s_PrefabRoot, so calling this before Build has set it throws on
	/// Parent.transform.
	/// </summary>
	private static GameObject NewPrefab(string Name)
	{
		return NewChild(s_PrefabRoot, Name, Vector3.zero);
	}

	/// <summary>
	/// SetParent with worldPositionStays false, followed by setting localPosition, makes
	/// LocalPosition relative to Parent wherever Parent sits. Scenes uses this helper for its UI
	/// children too.
	/// </summary>
	public static GameObject NewChild(GameObject Parent, string Name, Vector3 LocalPosition)
	{
		var Child = new GameObject(Name);
		Child.transform.SetParent(Parent.transform, false);
		Child.transform.localPosition = LocalPosition;
		return Child;
	}
}
