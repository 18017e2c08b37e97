using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Singleton that owns the player's link to one entity at a time: the default character or a hacked
/// bot. It drives hacking, control duration, speed boost and skill use, and reports every change
/// through static events.
/// </summary>
public class PlayerController : MonoBehaviour
{
    #region Events
    public delegate void OnEventMethod(PlayerController Player);
    public delegate void OnEventMethod<T>(PlayerController Player, T Argument);
    public static event OnEventMethod<float> OnBoostChargeChanged;
    public static event OnEventMethod OnPlayerSpawned;
    public static event OnEventMethod<bool> OnPlayerGameDone;

    public delegate void OnEntityEventMethod(PlayerController Player, EntityController Entity);
    public delegate void OnEntityEventMethod<T>(PlayerController Player, EntityController Entity, T Argument);
    public static event OnEntityEventMethod<float> OnEntityControlProgress;

    public delegate void OnBotEventMethod(PlayerController Player, BotController Bot);
    public delegate void OnBotEventMethod<T>(PlayerController Player, BotController Bot, T Argument);
    public static event OnBotEventMethod OnBotHackingAvailable;
    public static event OnBotEventMethod OnBotHackingUnavailable;
    public static event OnBotEventMethod<float> OnBotHackingProgress;

    /// <summary>
    /// Static events outlive scene loads, so subscribers from a destroyed scene stay attached until
    /// this is called. Each handler is removed one by one from a snapshot of the invocation list.
    /// </summary>
    public static void ClearEvents()
    {
        if(OnPlayerSpawned!=null)
            foreach(OnEventMethod EventInstance in OnPlayerSpawned.GetInvocationList())
                OnPlayerSpawned-=EventInstance;
        
        if(OnBoostChargeChanged!=null)
            foreach(OnEventMethod<float> EventInstance in OnBoostChargeChanged.GetInvocationList())
                OnBoostChargeChanged-=EventInstance;
        
        if(OnPlayerGameDone!=null)
            foreach(OnEventMethod<bool> EventInstance in OnPlayerGameDone.GetInvocationList())
                OnPlayerGameDone-=EventInstance;

        if(OnBotHackingAvailable!=null)
            foreach(OnBotEventMethod EventInstance in OnBotHackingAvailable.GetInvocationList())
                OnBotHackingAvailable-=EventInstance;
        
        if(OnBotHackingUnavailable!=null)
            foreach(OnBotEventMethod EventInstance in OnBotHackingUnavailable.GetInvocationList())
                OnBotHackingUnavailable-=EventInstance;
        
        if(OnBotHackingProgress!=null)
            foreach(OnBotEventMethod<float> EventInstance in OnBotHackingProgress.GetInvocationList())
                OnBotHackingProgress-=EventInstance;

        if(OnEntityControlProgress!=null)
            foreach(OnEntityEventMethod<float> EventInstance in OnEntityControlProgress.GetInvocationList())
                OnEntityControlProgress-=EventInstance;
    }
    #endregion

    private static PlayerController s_Instance; // The single instance of PlayerController in the scene, based on the singleton pattern implemented in the "Awake" method
    public static PlayerController Instance { get { return s_Instance; } }

    #region Inputs naming
    private const string c_InputToTurn = "Turn Left/Right";
    private const string c_InputToMove = "Move Forward/Backward";
    private const string c_InputToBoost = "Boost motion speed";
    private const string c_InputToHack = "Hack";
    private const string c_InputFormatToUseSkill = "Use Skill [{0}]";
    #endregion

    private const float c_MaximumSpeedBoostCharge = 5f;

    public EntityController _DefaultPlayerCharacterPrefab; // Prefab of the default character of the player himself
    private EntityController m_ControlledEntity; // The entity currently controlled by the player
    private BotController m_HackableBot; // The bot currently hackable by the player
    private Coroutine m_BotHackingCoroutine; // The instance of a coroutine responsible for the hacking of the bot currently hackable by the player
    private float m_BotControlStartTime; // The instant at which the player started to control its current entity (aka bot or default character)
    private float m_BotControlDuration; // The duration of control of its current entity before releasing it
    private float m_SpeedBoostCharge; // Charge of boost available for the default character and reduced by using the related skill
    public EntityController ControlledEntity { get { return m_ControlledEntity; } } // Public getter of the entity controlled by the player
    /// <summary>
    /// NaN means there is no timed control, either because nothing is controlled or because the
    /// default character is controlled. Example: a duration of 12 s started 4.5 s ago gives 7.5;
    /// once past the duration it is clamped to 0 and never goes negative.
    /// </summary>
    public float RemainingEntityControlTime { get { return ((m_ControlledEntity != null) && !m_ControlledEntity.IsDefaultPlayerCharacter) ? Mathf.Max(0f, m_BotControlDuration - (Time.time - m_BotControlStartTime)) : float.NaN; } }

    /// <summary>
    /// Replaces the current entity in place when there is one; otherwise spawns at the origin with
    /// a random heading.
    /// </summary>
    private void SpawnDefaultCharacter()
    {
        // Instantiation of the default player character based on the default player character prefab, at the position and rotation of its current entity
        if (m_ControlledEntity != null)
            SpawnDefaultCharacter(m_ControlledEntity.transform.position, m_ControlledEntity.transform.eulerAngles.y);
        else
            SpawnDefaultCharacter(Vector3.zero, Random.Range(0f, 360f));
    }

    private void SpawnDefaultCharacter(Vector3 Position, float AzimuthAngle)
    {
        // Instantiation of the default player character based on the default player character prefab, at the position and rotation of its current entity
        if ((m_ControlledEntity != null) && m_ControlledEntity.IsDefaultPlayerCharacter) return;
        m_ControlledEntity = Instantiate(_DefaultPlayerCharacterPrefab.gameObject, Position, Quaternion.Euler(0f, AzimuthAngle, 0f)).GetComponent<EntityController>();
        m_BotControlStartTime = Time.time;
        // NaN duration marks the default character as untimed, so RemainingEntityControlTime returns
        // NaN for it.
        m_BotControlDuration = float.NaN;
        // Firing the event of spawned player
        if (OnPlayerSpawned != null) OnPlayerSpawned.Invoke(this);
    }

    /// <summary>
    /// Precondition: the current entity must not be null, since its game object is destroyed first.
    /// </summary>
    private void TakeBotControl(BotController BotToControl)
    {
        // Offloading the default player character onto the bot to control
        Destroy(m_ControlledEntity.gameObject);
        // Only the BotController component is removed, so the bot stops acting as an AI bot while
        // its entity object stays alive for the player.
        Destroy(BotToControl);
        // Possessing the bot to control
        m_ControlledEntity = BotToControl.Entity;
        m_BotControlStartTime = Time.time;
        m_BotControlDuration = Random.Range(m_ControlledEntity.Provider.MinimumControlDuration, m_ControlledEntity.Provider.MaximumControlDuration);
        // Firing the event of taken control on a bot
        if (OnPlayerSpawned != null) OnPlayerSpawned.Invoke(this);
        // Reseting the color of the lights of the bot controlled
        BotToControl.SetDefaultColorToStateLights();
        // Releasing the bot control after the duration of control
        StartCoroutine(KeepEntityControl());
        // Firing the event of done game if no more bots in the scene
        if ((OnPlayerGameDone != null) && !BotController.Instances.Skip(1).Any()) OnPlayerGameDone.Invoke(this, true);
    }
    
    /// <summary>
    /// Called when the controlled entity's health reaches zero or its control time runs out. It
    /// must not be called while nothing is controlled.
    /// </summary>
    private void LostEntityControl()
    {
        if (m_ControlledEntity.IsDefaultPlayerCharacter)
        {
            // Leaving the control of the default player character, that is disappearing (to reappear on the next level, after having destroyed the current level)
            Destroy(m_ControlledEntity.gameObject);
            m_ControlledEntity = null;
            // A hack in progress ends with its hacker, since Update no longer runs the hack checks
            m_HackableBot = null;
            // Boost is emptied so the HUD reads 0 % after death.
            m_SpeedBoostCharge = 0f;
            // Firing the event of boost change 0 => back to empty
            if (OnBoostChargeChanged != null) OnBoostChargeChanged.Invoke(this, m_SpeedBoostCharge / c_MaximumSpeedBoostCharge);
            // Firing the event of spawned player => no entity controlled
            if (OnPlayerSpawned != null) OnPlayerSpawned.Invoke(this);
            // Firing the event of done game => game over since no more default player character (so can't reach it)
            if (OnPlayerGameDone != null) OnPlayerGameDone.Invoke(this, false);
        }
        else
        {
            // Leaving the control of a bot, that is respawning as a default player character at its position and rotation
            Vector3 BotControlledPosition = m_ControlledEntity.transform.position;
            // Position and yaw are read before Destroy so the new default character appears where
            // the bot was.
            float BotControlledYRotation = m_ControlledEntity.transform.eulerAngles.y;
            Destroy(m_ControlledEntity.gameObject);
            SpawnDefaultCharacter(BotControlledPosition, BotControlledYRotation);
        }
    }
    
    /// <summary>
    /// The same Skip(1) rule applies because the killed bot may still be listed until the end of
    /// the frame.
    /// </summary>
    private void KillOtherEntity(EntityController KilledEntity)
    {
        // Killing another entity (a bot) than the one the player controls
        Destroy(KilledEntity.gameObject);
        // Firing the event of done game if no more bots in the scene
        if ((OnPlayerGameDone != null) && !BotController.Instances.Skip(1).Any()) OnPlayerGameDone.Invoke(this, true);
    }

    /// <summary>
    /// Progress goes from 0 to 1 and only rises on frames where the player's roll beats the bot's.
    /// Example: player level 4 rolls 3, bot level 2 rolls 1, so at 60 fps progress gains (3-1)/4/60
    /// ≈ 0.0083. Walking away from the bot changes m_HackableBot and ends the loop.
    /// </summary>
    private IEnumerator HackBot(BotController BotToHack)
    {
        float HackProgress = 0f;
        // Firing the event of hacking progress change 0 => from nothing
        if (OnBotHackingProgress != null) OnBotHackingProgress.Invoke(this, BotToHack, HackProgress);

        // Hacking the bot with a random factor based on the security levels of the player and the bot
        while ((BotToHack == m_HackableBot) && (HackProgress < 1f))
        {
            float PlayerHackingValue = m_ControlledEntity.Provider.SecurityHackingLevel;
            float BotHackingValue = BotToHack.Entity.SecurityHackingLevel;
            float PlayerHackingChance = Random.Range(0, PlayerHackingValue);
            float BotHackingChance = Random.Range(0, BotHackingValue);
            if (PlayerHackingChance > BotHackingChance)
            {
                HackProgress += (PlayerHackingChance - BotHackingChance) / Mathf.Max(PlayerHackingValue, BotHackingValue) * Time.deltaTime;
                // Clamped to exactly 1 because the takeover test below compares with == 1f.
                if (HackProgress > 1f) HackProgress = 1f;
                // Firing the event of hacking progress change over time
                if (OnBotHackingProgress != null) OnBotHackingProgress.Invoke(this, BotToHack, HackProgress);
            }
            yield return null;
        }

        // Firing the event of end of hacking progress (cf. NaN argument)
        if (OnBotHackingProgress != null) OnBotHackingProgress.Invoke(this, BotToHack, float.NaN);
        // Releasing reference to this coroutine to hack another bot
        m_BotHackingCoroutine = null;
        // Taking the bot control when the bot is still the one hackable by the player and the hacking progress is full
        if ((BotToHack == m_HackableBot) && (HackProgress == 1f)) TakeBotControl(BotToHack);
    }

    /// <summary>
    /// Runs once per control session and stops as soon as the controlled entity changes, for
    /// example through death, a new hack or respawn.
    /// </summary>
    private IEnumerator KeepEntityControl()
    {
        // Exiting the control if no entity anyway
        if (m_ControlledEntity == null) yield break;
        
        EntityController ControlledEntity = m_ControlledEntity;
        // Repeating the loop while still controlling the initialy controlled entity...
        while (ControlledEntity == m_ControlledEntity)
        {
            // Stop control if bot control duration over
            float RemainingTime = RemainingEntityControlTime;
            // For the default character the remaining time is NaN, and NaN == 0 is false, so the
            // loop only ends when the entity changes.
            if (RemainingTime == 0f) break;
            // Firing the event of control progress for the player with the remaining duration of control
            if (OnEntityControlProgress != null) OnEntityControlProgress.Invoke(this, ControlledEntity, RemainingTime);
            yield return null;
        }
        // Exiting control if control hasn't yet been exited before => On Bot duration over, Not On Control exited or taken over, to avoid visual issue
        if ((ControlledEntity == m_ControlledEntity) && (RemainingEntityControlTime == 0f)) LostEntityControl();
    }

    private void Awake()
    {
        if (s_Instance != null)
        {
            // A duplicate disables itself but keeps the first instance registered.
            gameObject.SetActive(false);
            // Refusing the script if the same script instance already exist, since is singleton
            Debug.LogErrorFormat("More than one instance of PlayerController in the scene : {0} & {1}", s_Instance.name, name);
        }
        else
        {
            s_Instance = this;
            // The entity controlled is unknown yet
            m_ControlledEntity = null;
            // No bot hacked at start
            m_HackableBot = null;
            // No coroutine to hack any bot at start
            m_BotHackingCoroutine = null;
            // No speed boost charge at start
            m_SpeedBoostCharge = 0f;
        }
    }

    private void OnDestroy()
    {
        // Only the registered instance clears the static reference, so destroying a rejected
        // duplicate leaves it in place.
        if (this == s_Instance) s_Instance = null;
    }

    private void Start()
    {
        // Spawning the default player character at start
        SpawnDefaultCharacter();

        // Subscribing to the event of change of health from entities
        EntityController.OnHealthChanged += (Entity) =>
        {
            if (Entity.HealthPercent == 0f)
            {
                if ((Instance != null) && (Entity == Instance.ControlledEntity))
                    LostEntityControl();
                else
                    KillOtherEntity(Entity);
            }
        };
    }

    private void Update()
    {
        #region Scene check
        if (Input.GetButtonUp("Cancel"))
        {
            // Cancel only leaves the scene when the player is dead (back to the main menu) or no
            // bots remain (on to the next level, else the menu). Otherwise the frame goes on as
            // usual.
            if ((m_ControlledEntity == null) || !BotController.Instances.Any())
            {
                if (m_ControlledEntity == null)
                {
                    if (Tools.LoadScene("Main menu"))
                        return;
                }
                else
                {
                    GameplayPassThrough GameplayPassThroughInstance = Resources.Load<GameplayPassThrough>("Global/The Gameplay Pass Through");
                    if ((GameplayPassThroughInstance != null) && (Global.Instance.CurrentMapAreaParameters != null))
                    {
                        MapAreaParameters Next = GameplayPassThroughInstance.GoToNextLevel();
                        // A null next level means there is none left, so it falls through to the
                        // main menu.
                        if (Next != null)
                        {
                            Global.Instance.CurrentMapAreaParameters = Next;
                            if (Tools.LoadScene("Interlude")) return;
                        }
                    }

                    if (Tools.LoadScene("Main menu"))
                        return;
                }
            }
        }
        else if (m_ControlledEntity == null)
        {
            // Doing nothing since no entity controlled anyway
            return;
        }
        #endregion

        #region Move & turn
        // Getting inputs for move and turn
        float Move = Input.GetAxis(c_InputToMove);
        float Turn = Input.GetAxis(c_InputToTurn);

        // Boost needs more charge than this frame uses, so the charge never goes below zero. A
        // boost turns a full forward throttle of 1 into 2.
        if ((m_SpeedBoostCharge > Time.deltaTime) && (Move > 0) && Input.GetButton(c_InputToBoost))
        {
            // Boosting the speed until all charge is consumed
            Move++;
            m_SpeedBoostCharge -= Time.deltaTime;
            // Firing the event of boost change
            if (OnBoostChargeChanged != null) OnBoostChargeChanged.Invoke(this, m_SpeedBoostCharge / c_MaximumSpeedBoostCharge);
        }
        else if (m_SpeedBoostCharge < c_MaximumSpeedBoostCharge)
        {
            // Charging the speed boost over time
            m_SpeedBoostCharge += 500 / 1000f * Time.deltaTime;
            if(m_SpeedBoostCharge > c_MaximumSpeedBoostCharge) m_SpeedBoostCharge = c_MaximumSpeedBoostCharge;
            // Firing the event of boost change
            if (OnBoostChargeChanged != null) OnBoostChargeChanged.Invoke(this, m_SpeedBoostCharge / c_MaximumSpeedBoostCharge);
        }
        m_ControlledEntity.CharacterController.ForwardThrottle = Move;
        m_ControlledEntity.CharacterController.TurnThrottle = Turn;
        #endregion

        #region Hacking bot
        // Distance threshold at which the player is close enough for hacking from a position, considering margin along the perimeter of player controller
        float DistanceThreshold = m_ControlledEntity.CharacterController.CMC.radius * 1.2f;
        // Squared so it can be compared with sqrMagnitude without a square root. Example: radius
        // 0.5 gives 0.6, and 0.36 squared.
        DistanceThreshold *= DistanceThreshold;
        // Getting all the bots which are close enough from any of their hacking spot for the player to hack, ignoring the bot he directly controls
        BotController[] HackableBots = BotController.Instances.Where(Bot => Bot.Entity != m_ControlledEntity && Bot.HackingSpots.Any(Spot =>
        {
            Vector3 ToSpot = Spot.transform.position - m_ControlledEntity.transform.position;
            ToSpot.y = 0f;
            return ToSpot.sqrMagnitude <= DistanceThreshold;
        })).ToArray();
        // Actions to handle the selection of the available hackable bot by the player
        if (HackableBots.Length == 1)
        {
            // Getting the single hackable bot by the player
            BotController CurrentHackableBot = HackableBots[0];
            // Handling when the current hackable bot is different from the previously hackable bot (likely a new bot or same hacking progress needed)
            if (CurrentHackableBot != m_HackableBot)
            {
                if (m_HackableBot != null)
                    if (OnBotHackingUnavailable != null) OnBotHackingUnavailable.Invoke(this, m_HackableBot);
                m_HackableBot = CurrentHackableBot;
                // Firing the event of making available the hack, possible linked to the first bot since reset on hacking availability
                if (OnBotHackingAvailable != null) OnBotHackingAvailable.Invoke(this, m_HackableBot);
            }
        }
        else
        {
            // Removing the current hackable bot by the player
            if (m_HackableBot != null)
            {
                // Firing the event of making unavailable the hack
                if (OnBotHackingUnavailable != null) OnBotHackingUnavailable.Invoke(this, m_HackableBot);
                // Reseting any hacking progress on the other bot (cf. NaN argument)
                if (OnBotHackingProgress != null) OnBotHackingProgress.Invoke(this, m_HackableBot, float.NaN);
            }
            m_HackableBot = null;
        }
        // Actions to handle the hacking of the bot by the player (which is possibly selected to a hackable bot)
        if ((m_HackableBot != null) && (m_BotHackingCoroutine == null) && Input.GetButton(c_InputToHack))
        {
            m_BotHackingCoroutine = StartCoroutine(HackBot(m_HackableBot));
            // Skills are skipped on the frame a hack starts.
            return;
        }
        #endregion

        #region Using skill
        // Using skills by the player which are :
        // - currently controlling a bot
        // - correctly implemented in the design of controlled bot
        if (!m_ControlledEntity.IsDefaultPlayerCharacter)
        {
            int SkillIndex = -1;
            foreach (ISkillController Skill in m_ControlledEntity.Skills)
            {
                SkillIndex++;
                // Stopping if more skills available than keyboard keys
                if (SkillIndex == 8) break;
                // Resuming the loop when this skill is not used at all
                if (!Input.GetButton(string.Format(c_InputFormatToUseSkill, SkillIndex + 1))) continue;
                // Getting all other bots than the one controlled, ordered by increasing distance
                foreach (var Bot in BotController.Instances.OrderBy(Item =>
                    {
                        // Computing direction on XZ
                        Vector3 Direction = Item.transform.position - m_ControlledEntity.transform.position;
                        Direction.y = 0f;
                        return Direction.sqrMagnitude;
                    }))
                    // Break after some skill has been successfully used or don't break when none
                    if (Skill.Use(Bot.Entity)) break;
            }
        }
        #endregion
    }
}
