using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Motion and several life values reach the character controller through a ValuesProvider that
/// scales them by current health. Health itself is kept here, lowered by TakeDamage and raised by
/// regeneration in Update. Listeners hear about every change through the static OnHealthChanged
/// event.
/// </summary>
[RequireComponent(typeof(AnyCharacterController))]
public class EntityController : MonoBehaviour
{
	public AnyCharacterController CharacterController { get; private set; }

	/// <summary>
	/// Wraps one EntityController and scales its base values by health, using Mathf.Lerp(.5f, 1,
	/// HealthPercent). A dead entity gets half speed and durations, and a full-health one gets the
	/// base values.
	/// </summary>
	public class ValuesProvider : AnyCharacterController.IMotionValuesProvider
	{
	    /// <summary>
	    /// Throttle from 0 to 1 scales walk speed, and throttle from 1 to 2 blends from walk to run
	    /// speed. Example at half health, with factor 0.75, walk 2 and run 6: throttle 1.5 gives
	    /// Lerp(2,6,0.5)=4, times 0.75 = 3. Mathf.Lerp clamps t, so throttle above 2 stays at run
	    /// speed. Zero or negative throttle uses backward speed, so the result keeps the throttle's
	    /// sign.
	    /// </summary>
	    public float GetForwardSpeed(AnyCharacterController.MotionState State)
	    {
		    var WalkSpeedConstraint = Mathf.Lerp(.5f, 1, Entity.HealthPercent);
	        if (State.ForwardThrottle > 0)
		        if (State.ForwardThrottle <= 1)
			        return WalkSpeedConstraint * Entity._MotionParameters.WalkForwardSpeed * State.ForwardThrottle;
		        else
			        return WalkSpeedConstraint * Mathf.Lerp(Entity._MotionParameters.WalkForwardSpeed, Entity._MotionParameters.RunForwardSpeed, State.ForwardThrottle - 1);
	        else
		        return WalkSpeedConstraint * Entity._MotionParameters.WalkBackwardSpeed * State.ForwardThrottle;
	    }

	    public float GetAngularSpeed(AnyCharacterController.MotionState State)
	    {
		    // Turn rate uses the same health factor as forward speed. For example, at zero health
		    // it is half of AngularSpeed times TurnThrottle.
		    return Mathf.Lerp(.5f, 1, Entity.HealthPercent) * Entity._MotionParameters.AngularSpeed * State.TurnThrottle;
	    }

		public float MaximumHealth
	    {
		    get { return Entity._LifeParameters.MaximumHealth; }
	    }

	    public float HealthRegenerationSpeed
	    {
		    get { return Entity._LifeParameters.HealthRegenerationSpeed; }
	    }

	    public int SecurityHackingLevel
	    {
		    // The scaled value is cast to int, which truncates, and then raised to at least 1.
		    // Level 1 at zero health gives 0.5, which truncates to 0 and is lifted back to 1.
		    // Level 3 at zero health gives 1.5, which becomes 1.
		    get { return Mathf.Max(1, (int) (Mathf.Lerp(.5f, 1, Entity.HealthPercent) * Entity._LifeParameters.SecurityHackingLevel)); }
	    }

	    public float MinimumControlDuration
	    {
		    // Reads the serialized field directly rather than the LifeParameters property, though
		    // both return the same value.
		    get { return Mathf.Lerp(.5f, 1, Entity.HealthPercent) * Entity._LifeParameters._MinimumControlDuration; }
	    }

	    public float MaximumControlDuration
	    {
		    get { return Mathf.Lerp(.5f, 1, Entity.HealthPercent) * Entity._LifeParameters._MaximumControlDuration; }
	    }

		public EntityController Entity { get; private set; }

		public ValuesProvider(EntityController Entity)
		{
		    this.Entity = Entity;
		}
	}

	/// <summary>
	/// Stays null from Awake until Start creates the provider. HealthPercent checks for null, but
	/// MaximumHealth does not.
	/// </summary>
	private ValuesProvider m_Provider;
    public ValuesProvider Provider
    {
	    get { return m_Provider; }
	    // Null and the instance already in place are ignored, so the character controller is only
	    // re-pointed when a different provider arrives.
	    set
	    {
		    if (value != null && value != m_Provider)
		    {
			    m_Provider = value;
			    CharacterController.MotionValuesProvider = m_Provider;
		    }
	    }
    }

	public Transform _TransformOfCameraTarget;
	public Transform CameraTarget { get { return _TransformOfCameraTarget; } }

	[Serializable]
	public struct SkillSlot
	{
		public Transform Source;
		public Skill[] AvailableSkills;
	}

	/// <summary>
	/// Each slot with a Source and at least one skill yields one randomly chosen skill controller
	/// in Start.
	/// </summary>
	public SkillSlot[] _SkillSlots;
	private List<ISkillController> m_Skills;
	public IEnumerable<ISkillController> Skills => m_Skills;

	/// <summary>
	/// Set in Awake to true when no BotController sits on the same GameObject.
	/// </summary>
	private bool m_IsTheDefaultPlayerCharacter;
	public bool IsDefaultPlayerCharacter => m_IsTheDefaultPlayerCharacter;

	public MotionParameters _MotionParameters;
	public LifeParameters _LifeParameters;
    

    private float m_CurrentHealth;
    public float Health => m_CurrentHealth;
    public float MaximumHealth => m_Provider.MaximumHealth;
    /// <summary>
    /// Before the provider exists this reports full health (1). A maximum of zero or less reports 0
    /// instead of dividing by it. Example: 25 of 100 health gives 0.25.
    /// </summary>
    public float HealthPercent => m_Provider == null ? 1 : (m_Provider.MaximumHealth <= 0 ? 0 : m_CurrentHealth / m_Provider.MaximumHealth);

    public delegate void OnEventMethod(EntityController Entity);
    /// <summary>
    /// The event is static, so one subscription hears health changes from every entity. The handler
    /// tells entities apart by the argument.
    /// </summary>
    public static event OnEventMethod OnHealthChanged;

    /// <summary>
    /// Unsubscribes every handler from a snapshot array returned by GetInvocationList. Removing
    /// handlers inside the loop therefore does not disturb the iteration.
    /// </summary>
    public static void ClearEvents()
    {
	    if (OnHealthChanged != null)
	    {
		    foreach (var Delegate in OnHealthChanged.GetInvocationList())
			    OnHealthChanged -= (OnEventMethod) Delegate;
	    }
    }

    /// <summary>
    /// Hold the values seen at the last notification, so Update raises OnHealthChanged only when
    /// health or maximum health moved.
    /// </summary>
    private float m_PreviousHealth, m_PreviousMaximumHealth;

    /// <summary>
    /// Virtual, and it reads LifeParameters directly, so Update's regeneration is not scaled by the
    /// provider's health factor.
    /// </summary>
    public virtual float HealthRegenerationSpeed
    {
	    get { return _LifeParameters.HealthRegenerationSpeed; }
    }

    public virtual int SecurityHackingLevel
    {
	    get { return _LifeParameters.SecurityHackingLevel; }
    }

    /// <summary>
    /// Zero or negative damage is ignored, and a dead entity is left at 0. Health clamps at 0, so
    /// 30 health hit for 50 becomes 0, not -20.
    /// </summary>
    public void TakeDamage(float DamageValue)
    {
	    if (DamageValue > 0 && m_CurrentHealth > 0)
	    {
		    m_CurrentHealth -= DamageValue;
		    if (m_CurrentHealth < 0)
			    m_CurrentHealth = 0;
	    }
    }


    #region MONOBEHAVIOUR INTERFACE
    void Awake()
    {
	    CharacterController = GetComponent<AnyCharacterController>();
	    // Any BotController on this object marks it as a bot, and otherwise it is taken to be the
	    // player character.
	    m_IsTheDefaultPlayerCharacter = GetComponent<BotController>() == null;
	    m_Skills = new List<ISkillController>();
	    // Cleared so the first real assignment in Start passes the setter's inequality check and
	    // reaches the character controller.
	    m_Provider = null;
    }

    // Start is called before the first frame update
    void Start()
    {
	    foreach (var Slot in _SkillSlots)
	    {
		    if (Slot.Source != null && Slot.AvailableSkills.Length != 0)
		    {
			    // int Random.Range excludes its upper bound, so every index from 0 to Length-1 can
			    // be picked.
			    var Skill = Slot.AvailableSkills[UnityEngine.Random.Range(0, Slot.AvailableSkills.Length)];
			    // The skill controller prefab is parented under the slot's Source at the same
			    // position and rotation, so it follows that transform.
			    var Controller = Instantiate(Skill.SkillControllerPrefab.gameObject, Slot.Source.position, Slot.Source.rotation, Slot.Source).GetComponent<Base_SkillController>();
			    // Only controllers that accept the skill and this entity are kept and activated. A
			    // refused one is destroyed right away.
			    if (Controller.Initialize(Skill, this))
			    {
				    m_Skills.Add(Controller);
				    Controller.gameObject.SetActive(true);
			    }
			    else
				    Destroy(Controller.gameObject);
		    }
	    }

	    // Must come before the health setup below, because MaximumHealth reads through m_Provider.
	    Provider = new ValuesProvider(this);

	    m_CurrentHealth = MaximumHealth;
	    // Zeroing the previous values makes the first Update notice a difference and raise
	    // OnHealthChanged, provided maximum health is not zero.
	    m_PreviousHealth = 0;
	    m_PreviousMaximumHealth = 0;
    }

    // Update is called once per frame
    void Update()
    {
	    // Regeneration runs only while alive, so health that reached 0 stays there. Example: a
	    // rate of 5 with a frame of 0.02 s adds 0.1, capped at MaximumHealth.
	    if (m_CurrentHealth > 0)
	    {
		    m_CurrentHealth += HealthRegenerationSpeed * Time.deltaTime;
		    if (m_CurrentHealth > MaximumHealth)
			    m_CurrentHealth = MaximumHealth;
	    }

	    // Compares the property values with those stored at the last notification, which also
	    // catches a change of maximum health with no damage taken.
	    if (Health != m_PreviousHealth || MaximumHealth != m_PreviousMaximumHealth)
	    {
		    if (OnHealthChanged != null)
			    OnHealthChanged(this);

		    m_PreviousHealth = Health;
		    m_PreviousMaximumHealth = MaximumHealth;
	    }
    }
    #endregion
}

public class GameplayController : MonoBehaviour
{
	#region SINGLETON PATTERN
	private static GameplayController s_Instance;
	public static GameplayController Instance { get { return s_Instance; } }
	#endregion

    public GameplaySettings _DefaultSettings;
    public GameplaySettings Settings { get; private set; }

    #region MONOBEHAVIOUR
	private void Awake()
	{
		// A second controller disables itself and leaves the first registered, so s_Instance
		// always points to the earliest one.
		if (s_Instance != null)
		{
			gameObject.SetActive(false);
			Debug.LogErrorFormat("More than one instance of GameplayController in the scene : {0} & {1}", s_Instance.name, this.name);
			return;
		}
		s_Instance = this;

        // Used default settings for test
        MapAreaParameters MapAreaParameters = Global.Instance.CurrentMapAreaParameters;
        if (MapAreaParameters == null)
        {
	        MapAreaParameters = _DefaultSettings.MapAreaParameters;
	        if (MapAreaParameters == null)
	        {
		        Debug.LogErrorFormat("GameplayController can't find Default Gamplay Settings !");
		        gameObject.SetActive(false);
		        return;
	        }
        }
        // The map area is spawned at once during Awake, together with its bots, and the returned
        // controller is not kept.
        MapAreaParameters.SpawnMapArea();
	}

	private void OnDestroy()
	{
		// Only the registered instance clears the reference, so destroying a rejected duplicate
		// does not unregister the real one.
		if (this == s_Instance)
			s_Instance = null;
	}
	#endregion
}

[CreateAssetMenu(fileName = "The Gameplay Pass Through", menuName = "Data/GameplayPassThrough")]
public class GameplayPassThrough : ScriptableObject
{
	/// <summary>
	/// Ordered list of levels, indexed by Global.CurrentLevel and FirstUnfinishedLevel.
	/// </summary>
	public MapAreaParameters[] _Levels;

	public MapAreaParameters StartNewGame()
	{
		if (_Levels == null || _Levels.Length == 0)
			return null;

		// A new game resets both the current level and the saved progress to the first level.
		Global.Instance.CurrentLevel = 0;
		Global.Instance.FirstUnfinishedLevel = 0;
		return _Levels[Global.Instance.CurrentLevel];
	}

	public bool IsContinueGameAvailable
	{
		get
		{
			if (_Levels == null || _Levels.Length == 0)
				return false;
			// Continuing needs progress past level 0 and a level still left. With 3 levels,
			// FirstUnfinishedLevel 2 gives true, while 0 or 3 give false.
			return (Global.Instance.FirstUnfinishedLevel > 0 && Global.Instance.FirstUnfinishedLevel < _Levels.Length);
		}
	}

	public MapAreaParameters ContinueGame()
	{
		if (_Levels == null || _Levels.Length == 0)
			return null;

		// Progress outside the valid range restarts from level 0 instead of indexing past the
		// array.
		if (Global.Instance.FirstUnfinishedLevel >= 0 && Global.Instance.FirstUnfinishedLevel < _Levels.Length)
			Global.Instance.CurrentLevel = Global.Instance.FirstUnfinishedLevel;
		else
			Global.Instance.CurrentLevel = 0;

		return _Levels[Global.Instance.CurrentLevel];
	}

	public MapAreaParameters GoToNextLevel()
	{
		// Returns null without changing anything when already past the last level.
		if (_Levels == null || Global.Instance.CurrentLevel >= _Levels.Length)
			return null;

		// Advancing also moves saved progress forward, never back. With 3 levels and CurrentLevel
		// 2, both become 3 and null is returned, which marks the end of the list.
		Global.Instance.CurrentLevel++;
		if (Global.Instance.FirstUnfinishedLevel < Global.Instance.CurrentLevel)
			Global.Instance.FirstUnfinishedLevel = Global.Instance.CurrentLevel;
		if (Global.Instance.CurrentLevel >= _Levels.Length)
			return null;

		return _Levels[Global.Instance.CurrentLevel];
	}
}

[CreateAssetMenu(fileName = "Current Gameplay Settings", menuName = "Data/GameplaySettings")]
public class GameplaySettings : ScriptableObject
{
	public MapAreaParameters MapAreaParameters;
}

public class Global : MonoBehaviour
{
	#region SINGLETON PATTERN
	private static Global s_Instance;
	/// <summary>
	/// Created on demand when first read. AddComponent runs Awake at once, which registers this
	/// instance and keeps it across scene loads.
	/// </summary>
	public static Global Instance
	{
		get
		{
			if(s_Instance == null )
				s_Instance = new GameObject("_GLOBAL_").AddComponent<Global>();

			return s_Instance;
		}
	}
    #endregion

	#region MONOBEHAVIOUR
	private void Awake()
	{
		// A scene copy that finds another registered instance disables itself. The first one, kept
		// by DontDestroyOnLoad, stays in charge.
		if (s_Instance != null && s_Instance != this)
		{
			gameObject.SetActive(false);
			Debug.LogErrorFormat("More than one instance of Global in the scene : {0} & {1}", s_Instance.name, this.name);
			return;
		}
		s_Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void OnDestroy()
	{
		if (this == s_Instance)
			s_Instance = null;
	}
	#endregion

	/// <summary>
	/// Progress and selection shared between scenes: GameplayPassThrough writes the level indices
	/// and the menu writes the map area to load.
	/// </summary>
	public int CurrentLevel;
	public int FirstUnfinishedLevel;
	public MapAreaParameters CurrentMapAreaParameters;
}

public class HelpOnStartController : MonoBehaviour
{
	private GameObject[] m_Pages;
	private int m_CurrentPage;

    public void GotoNextPage()
    {
	    // The current page is hidden first. Stepping past the last page leaves for the main menu
	    // instead of showing one.
	    m_Pages[m_CurrentPage].SetActive(false);
	    m_CurrentPage++;
	    if (m_CurrentPage < m_Pages.Length)
		    m_Pages[m_CurrentPage].SetActive(true);
	    else
		    Tools.LoadScene("Main menu");
    }

    #region MONOBEHAVIOUR INTERFACE
	void Awake()
	{
		// Pages are child Images whose names contain both "Help" and "Panel", inactive ones
		// included, in hierarchy order.
		m_Pages = GetComponentsInChildren<Image>(true)
			.Where(Item => Item.name.Contains("Help") && Item.name.Contains("Panel"))
			.Select(Item => Item.gameObject).ToArray();
		foreach (var The_Page in m_Pages)
			The_Page.SetActive(false);
		m_CurrentPage = 0;
		// Only the first page is shown at start.
		m_Pages[m_CurrentPage].SetActive(true);
	}

	// Update is called once per frame
    void Update()
    {
	    // Cancel only leaves from the second page onward.
	    if (m_CurrentPage > 0 && Input.GetButtonUp("Cancel"))
		    Tools.LoadScene("Main menu");
    }
    #endregion
}

public class InterludeLevelController : MonoBehaviour
{
	public Text Message;

	private IEnumerator LoadCurrentLevel(float WaitingDuration)
	{
		// With no map area chosen the coroutine ends and the scene stays as it is.
		if( Global.Instance.CurrentMapAreaParameters == null)
			yield break;

		// Shows the area's asset name in upper case for the waiting time, then loads the gameplay
		// scene.
		Message.text = string.Format("Entering into {0}", Global.Instance.CurrentMapAreaParameters.name.ToUpper());
		yield return new WaitForSeconds(WaitingDuration);

		Tools.LoadScene("Gameplay");
	}

	#region MONOBEHAVIOUR INTERFACE
	void Awake()
	{
		StartCoroutine(LoadCurrentLevel(3));
	}
    #endregion
}

[CreateAssetMenu(fileName = "New LifeParameters", menuName = "Data/LifeParameters")]
public class LifeParameters : ScriptableObject
{
	/// <summary>
	/// Range attributes limit the values only in the Inspector, and nothing here checks them at
	/// runtime.
	/// </summary>
	[Range(0, 1000)]
	public float _MaximumHealth;
	public float MaximumHealth { get { return _MaximumHealth; } }

	[Range(0, 1000)]
	public float _HealthRegenerationSpeed;
	public float HealthRegenerationSpeed { get { return _HealthRegenerationSpeed; } }


	[Range(1, 20)]
	public int _SecurityHackingLevel;
	public int SecurityHackingLevel { get { return _SecurityHackingLevel; } }

	[Range(0, 600)]
	public float _MinimumControlDuration;
	public float MinimumControlDuration { get { return _MinimumControlDuration; } }

	[Range(0, 600)]
	public float _MaximumControlDuration;
	public float MaximumControlDuration { get { return _MaximumControlDuration; } }
}

public class MainMenuController : MonoBehaviour
{
	#region COMPONENTS
	public Button ContinueGameButton;
	#endregion

	#region EVENTS CALLBACKS
	public void StartNewGame()
	{
		// Each menu action reloads the same Resources asset. A missing asset makes the action do
		// nothing.
		var PassThrough = Resources.Load<GameplayPassThrough>("Global/The Gameplay Pass Through");
		if (PassThrough != null)
		{
			var LevelParameters = PassThrough.StartNewGame();
			if(LevelParameters != null)
			{
				// Stores the level for the interlude scene, which reads it before loading
				// gameplay.
				Global.Instance.CurrentMapAreaParameters = LevelParameters;
				Tools.LoadScene("Interlude");
			}
		}
	}

    public void ContinueGame()
	{
		var PassThrough = Resources.Load<GameplayPassThrough>("Global/The Gameplay Pass Through");
		if (PassThrough != null)
		{
			var LevelParameters = PassThrough.ContinueGame();
			if (LevelParameters != null)
			{
				Global.Instance.CurrentMapAreaParameters = LevelParameters;
				Tools.LoadScene("Interlude");
			}
		}
	}

    public void SeeHelpPages()
    {
	    Tools.LoadScene("Help on start");
    }

	public void QuitApplication()
	{
		Application.Quit();
	}
	#endregion

	#region MONOBEHAVIOUR INTERFACE
	void Awake()
	{
		var PassThrough = Resources.Load<GameplayPassThrough>("Global/The Gameplay Pass Through");
		// Continue is enabled only when saved progress points at an unfinished level. Without the
		// asset, every child button is disabled.
		if (PassThrough != null)
			this.ContinueGameButton.interactable = PassThrough.IsContinueGameAvailable;
		else
			foreach (var The_Button in this.GetComponentsInChildren<Button>(true))
				The_Button.interactable = false;
	}
	#endregion
}

public class MapAreaController : MonoBehaviour
{
	private MapCellAreaController[] m_Cells;
	public IEnumerable<MapCellAreaController> Cells
	{
		get
		{
			// Cells are gathered on first access and cached. Cells added to the hierarchy later
			// are not picked up.
			if (m_Cells == null)
				m_Cells = GetComponentsInChildren<MapCellAreaController>();

			return m_Cells;
		}
	}
}

[CreateAssetMenu(fileName = "New MapAreaParameters", menuName = "Data/MapAreaParameters")]
public class MapAreaParameters : ScriptableObject
{
	/// <summary>
	/// One of these prefabs is chosen at random and spawned at the world origin.
	/// </summary>
	public MapAreaController[] _SpawnableAreas;

	[Serializable]
    public struct BotSpawningInfo
    {
	    public BotController Prefab;
	    [Range(1, 10)]
	    public int MinimumCount;
	    [Range(1, 10)]
	    public int MaximumCount;
    }

    /// <summary>
    /// Each entry spawns between MinimumCount and MaximumCount bots of one prefab.
    /// </summary>
    public BotSpawningInfo[] _SpawnableBots;

    public MapAreaController SpawnMapArea(string MapAreaName = null)
    {
	    return SpawnMapArea(out MapAreaController SpawnedMapArea, MapAreaName) ? SpawnedMapArea : null;
    }

    public bool SpawnMapArea(out MapAreaController SpawnedMapArea, string MapAreaName = null)
    {
	    SpawnedMapArea = null;
	    if (_SpawnableAreas == null || _SpawnableAreas.Length == 0)
		    return false;

	    var PrefabToSpawn = _SpawnableAreas[UnityEngine.Random.Range(0, _SpawnableAreas.Length)];
	    SpawnedMapArea = Instantiate(PrefabToSpawn.gameObject, Vector3.zero, Quaternion.identity).GetComponent<MapAreaController>();
	    SpawnedMapArea.name = PrefabToSpawn.name;
	    // A given name replaces the prefab name, and a blank or whitespace name keeps it.
	    if (!string.IsNullOrWhiteSpace(MapAreaName))
		    SpawnedMapArea.name = MapAreaName;

	    // A spawned area without bot entries or cells still counts as success.
	    if (_SpawnableBots == null || _SpawnableBots.Length == 0)
		    return true;

	    var Cells = SpawnedMapArea.Cells.ToList();
	    if (Cells.Count <= 0)
		    return true;

	    // Shuffles the cells with Cells.Count random swaps, so bots do not always fill cells in
	    // hierarchy order.
	    for (var cpt = 0; cpt < Cells.Count; cpt++)
	    {
		    var Index1 = UnityEngine.Random.Range(0, Cells.Count);
		    var Index2 = UnityEngine.Random.Range(0, Cells.Count);
		    if(Index1 != Index2)
		    {
			    var Cell = Cells[Index1];
			    Cells[Index1] = Cells[Index2];
			    Cells[Index2] = Cell;
		    }
	    }

	    foreach (var BotSpawningInfo in _SpawnableBots)
	    {
		    // Each bot type starts again at the first shuffled cell and goes round-robin over the
		    // cells. Cells filled by earlier types are already gone from the list.
		    var BotIndex = 0;
		    // The +1 makes the maximum reachable, because int Random.Range excludes its upper
		    // bound. Min 2 and Max 4 give 2, 3 or 4 bots.
		    for (var JCpt = UnityEngine.Random.Range(BotSpawningInfo.MinimumCount, BotSpawningInfo.MaximumCount + 1); JCpt > 0; JCpt--)
		    {
			    // A cell whose locations are all taken is dropped for good; the counter is given
			    // back before the loop decrements it, so the same bot is retried on the next cell.
			    if (!Cells[BotIndex].SpawnBot(BotSpawningInfo.Prefab, out var NewBot))
			    {
				    JCpt++;
				    Cells.RemoveAt(BotIndex);
				    if (Cells.Count == 0)
					    break;
				    BotIndex %= Cells.Count;
				    continue;
			    }

			    BotIndex = (BotIndex + 1) % Cells.Count;
		    }

		    // Once every cell is full, the remaining bot types are skipped, but the method still
		    // reports success.
		    if (Cells.Count == 0)
			    break;
	    }

	    return true;
    }
}

public class MapCellAreaController : MonoBehaviour
{
	public Transform[] _BotSpawningLocations;
	public IEnumerable<Transform> BotSpawningLocations => _BotSpawningLocations;

	/// <summary>
	/// One flag per spawning location, created on the first spawn. A taken location is never freed
	/// here.
	/// </summary>
	private bool[] m_LocationUsingFlags;
	private static int s_LastBotId;

	public BotController SpawnBot(BotController BotPrefab)
    {
	    return SpawnBot(BotPrefab, out var SpawnedBot) ? SpawnedBot : null;
    }

    public bool SpawnBot(BotController BotPrefab, out BotController SpawnedBot)
    {
	    SpawnedBot = null;
	    // A missing prefab or an empty location list fails without creating the flag array.
	    if (BotPrefab == null || _BotSpawningLocations == null || _BotSpawningLocations.Length == 0)
		    return false;
						    
	    if (m_LocationUsingFlags == null)
		    m_LocationUsingFlags = new bool[_BotSpawningLocations.Length];

	    // Keeps only the locations whose flag is still clear, and an empty result means the cell
	    // is full.
	    var AvailableLocations = _BotSpawningLocations.Where((Item, Index) => !m_LocationUsingFlags[Index]).ToArray();
	    if (AvailableLocations.Length == 0)
		    return false;

	    var SelectedLocation = AvailableLocations[UnityEngine.Random.Range(0, AvailableLocations.Length)];

	    // Get index without ".IndexOf()" cause SelectedLocation is a UnityEngine.Object !
	    var IndexOfSelectedLocation = _BotSpawningLocations.Select((Item, Index) => Item.Equals(SelectedLocation) ? Index : -1).FirstOrDefault(Index => Index >= 0);
	    m_LocationUsingFlags[IndexOfSelectedLocation] = true;

	    // The bot stands at the chosen location with a random yaw between 0 and 360 degrees.
	    SpawnedBot = Instantiate(BotPrefab.gameObject, SelectedLocation.position, Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0)).GetComponent<BotController>();
	    // Ids are static and so keep counting across all cells and scenes; the spaces of the 000
	    // 000 000 group format are swapped for colons, leaving the prefab name as it is.
	    SpawnedBot.name = string.Format("R{0}/{1}", (++s_LastBotId).ToString("000 000 000").Replace(' ',':'), BotPrefab.name);
		return true;
    }
}

[CreateAssetMenu(fileName = "New MotionParameters", menuName = "Data/MotionParameters")]
public class MotionParameters : ScriptableObject, AnyCharacterController.IMotionValuesProvider
{
	[Range(0, 100)]
	public float _WalkBackwardSpeed;
	public float WalkBackwardSpeed { get { return _WalkBackwardSpeed; } }

	[Range(0, 100)]
	public float _WalkForwardSpeed;
    public float WalkForwardSpeed { get { return _WalkForwardSpeed; } }

	[Range(0, 100)]
	public float _RunForwardSpeed;
	public float RunForwardSpeed { get { return _RunForwardSpeed; } }

	[Range(0, 720)]
	public float _AngularSpeed;
	public float AngularSpeed { get { return _AngularSpeed; } }

	public float GetForwardSpeed(AnyCharacterController.MotionState State)
	{
		if (State.ForwardThrottle > 0)
			if (State.ForwardThrottle <= 1)
				return WalkForwardSpeed * State.ForwardThrottle;
			else
				return Mathf.Lerp(WalkForwardSpeed, RunForwardSpeed, State.ForwardThrottle - 1);
		else
			return WalkBackwardSpeed * State.ForwardThrottle;
	}

	public float GetAngularSpeed(AnyCharacterController.MotionState State)
	{
		// Turn rate is AngularSpeed scaled linearly by TurnThrottle. The field's Inspector range
		// is 0 to 720.
		return AngularSpeed * State.TurnThrottle;
	}
}
