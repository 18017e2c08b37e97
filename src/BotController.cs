/*
 * Drives an enemy bot as a three-state alert machine (Calm, Suspect, Alert) built from coroutines
 * that run one after another. Each behaviour loops once per frame while its state holds and checks
 * whether the player's entity is in view. It then ends by calling UpdateBehaviour, which picks and
 * starts the next coroutine from the current state. State changes recolour the state lights.
 * Tuning comes from an IValuesProvider: first the BotParameters asset, then, from the frame after
 * Start, a ValuesProvider that scales those values by the entity's health. A static list holds
 * every live bot, added in Awake and removed in OnDestroy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(EntityController))]
public class BotController : MonoBehaviour
{
	#region Static part

	/// <summary>
	/// Shared by all bots and created by whichever accessor runs first, so none of them reads it as
	/// null.
	/// </summary>
	private static List<BotController> s_Instances;
	/// <summary>
	/// A bot already in the list is not added a second time. Returns false only for a null bot.
	/// </summary>
	private static bool Register(BotController Bot)
	{
		if (Bot == null)
			return false;

		if (s_Instances == null)
			s_Instances = new List<BotController>();

		if (!s_Instances.Contains(Bot))
			s_Instances.Add(Bot);

		return true;
	}
	private static bool Unregister(BotController Bot)
	{
		if (Bot == null)
			return false;

		if (s_Instances == null)
			s_Instances = new List<BotController>();

		s_Instances.Remove(Bot);

		return true;
	}
	/// <summary>
	/// Returns the shared list itself rather than a copy, so later registrations and removals show
	/// up in an enumerable obtained earlier.
	/// </summary>
	public static IEnumerable<BotController> Instances
	{
		get
		{
			if (s_Instances == null)
				s_Instances = new List<BotController>();

			return s_Instances;
		}
	}

	#endregion

	/// <summary>
	/// Set in Awake from the EntityController that the RequireComponent attribute guarantees on the
	/// same object.
	/// </summary>
	public EntityController Entity { get; private set; }

	public BotParameters _Parameters;
	public Transform _TransformOfFovSource;
	public Transform[] _HackingSpots;
	public Light[] _StateLights;

	#region BotValuesProvider Implementation

	/// <summary>
	/// The tuning values read by the behaviours, implemented by the BotParameters asset and by
	/// ValuesProvider.
	/// </summary>
	public interface IValuesProvider
	{
		float HorizontalAngle { get; }
		float VerticalAngle { get; }
		float MaximumDistance { get; }

		float DoNothingChance { get; }
		float DoNothingMinimumDuration { get; }
		float DoNothingMaximumDuration { get; }
		float MoveOnceChance { get; }
		float MoveOnceMinimumDuration { get; }
		float MoveOnceMaximumDuration { get; }
		float MoveOnceMinimumThrottle { get; }
		float MoveOnceMaximumThrottle { get; }
		float TurnOnceMinimumAngle { get; }
		float TurnOnceMaximumAngle { get; }
		float ScanAreaMinimumDuration { get; }
		float ScanAreaMaximumDuration { get; }
		float ScanAreaMinimumThrottle { get; }
		float ScanAreaMaximumThrottle { get; }
		float ScanAreaMinimumStepDuration { get; }
		float ScanAreaMaximumStepDuration { get; }
	}

	/// <summary>
	/// Wraps the asset and scales some values by Mathf.Lerp(.5, 1, HealthPercent). Lerp clamps its
	/// input, so the factor stays between 0.5 and 1. Vision and turn angles are multiplied by the
	/// factor. Idle durations are divided by it. At health 0.5 the factor is 0.75, so a 120 degree
	/// cone becomes 90 degrees and a 4 s idle becomes about 5.3 s. Every other value passes through
	/// unchanged.
	/// </summary>
	public class ValuesProvider : EntityController.ValuesProvider, IValuesProvider
	{
		public BotController Bot { get; private set; }

		public ValuesProvider(BotController Bot)
			: base(Bot.Entity)
		{
			this.Bot = Bot;
		}

		public float HorizontalAngle
		{
			get { return Mathf.Lerp(.5f, 1f, Entity.HealthPercent) * Bot._Parameters.HorizontalAngle; }
		}
		public float VerticalAngle
		{
			get { return Mathf.Lerp(.5f, 1f, Entity.HealthPercent) * Bot._Parameters.VerticalAngle; }
		}
		public float MaximumDistance
		{
			get { return Mathf.Lerp(.5f, 1f, Entity.HealthPercent) * Bot._Parameters.MaximumDistance; }
		}

		public float DoNothingChance
		{
			get { return Bot._Parameters.DoNothingChance; }
		}
		public float DoNothingMinimumDuration
		{
			get
			{
				// Dividing by the factor lengthens idling as health drops. At health 0, a 3 s
				// minimum becomes 6 s.
				float Factor = Mathf.Lerp(.5f, 1f, Entity.HealthPercent);
				return Bot._Parameters.DoNothingMinimumDuration / Factor;
			}
		}
		public float DoNothingMaximumDuration
		{
			get
			{
			float Factor = Mathf.Lerp(.5f, 1f, Entity.HealthPercent);
				return Bot._Parameters.DoNothingMaximumDuration / Factor;
			}
		}

		public float MoveOnceChance
		{
			get { return Bot._Parameters.MoveOnceChance; }
		}
		public float MoveOnceMinimumDuration
		{
			get { return Bot._Parameters.MoveOnceMinimumDuration; }
		}
		public float MoveOnceMaximumDuration
		{
			get { return Bot._Parameters.MoveOnceMaximumDuration; }
		}
		public float MoveOnceMinimumThrottle
		{
			get { return Bot._Parameters.MoveOnceMinimumThrottle; }
		}
		public float MoveOnceMaximumThrottle
		{
			get { return Bot._Parameters.MoveOnceMaximumThrottle; }
		}

		/// <summary>
		/// Turn angles shrink with health in the same way as the vision values.
		/// </summary>
		public float TurnOnceMinimumAngle
		{
			get { return Mathf.Lerp(.5f, 1f, Entity.HealthPercent) * Bot._Parameters.TurnOnceMinimumAngle; }
		}
		public float TurnOnceMaximumAngle
		{
			get { return Mathf.Lerp(.5f, 1f, Entity.HealthPercent) * Bot._Parameters.TurnOnceMaximumAngle; }
		}

		public float ScanAreaMinimumDuration
		{
			get { return Bot._Parameters.ScanAreaMinimumDuration; }
		}
		public float ScanAreaMaximumDuration
		{
			get { return Bot._Parameters.ScanAreaMaximumDuration; }
		}
		public float ScanAreaMinimumThrottle
		{
			get	{ return Bot._Parameters.ScanAreaMinimumThrottle; }
		}
		public float ScanAreaMaximumThrottle
		{
			get { return Bot._Parameters.ScanAreaMaximumThrottle; }
		}
		public float ScanAreaMinimumStepDuration
		{
			get { return Bot._Parameters.ScanAreaMinimumStepDuration; }
		}
		public float ScanAreaMaximumStepDuration
		{
			get { return Bot._Parameters.ScanAreaMaximumStepDuration; }
		}
	}
	
	private IValuesProvider m_Provider;
	/// <summary>
	/// Assigning null falls back to the _Parameters asset instead of clearing the provider.
	/// </summary>
	public IValuesProvider BotValuesProvider
	{
		get { return m_Provider; }
		set { m_Provider = value == null ? _Parameters : value; }
	}

	#endregion

	public Transform FovSource { get { return _TransformOfFovSource; } }
	/// <summary>
	/// The spot the Suspect behaviours search. It is set to the player's position while attacking.
	/// It is reset to the bot's own position when a Calm pick is made, when a move ends and when a
	/// reach ends, which makes the next Suspect pass scan in place.
	/// </summary>
	private Vector3 m_LastKnownPositionOfLastTarget;

	public enum AlertState { Calm, Suspect, Alert }

	private AlertState m_CurrentState;
	/// <summary>
	/// The setter acts only on an actual change. It then recolours every state light: green for
	/// Calm, yellow for Suspect, red for Alert.
	/// </summary>
	public AlertState CurrentState
	{
		get { return m_CurrentState; }
		private set {
			if (value != m_CurrentState)
			{
				m_CurrentState = value;
				Color LightColor;

				switch (m_CurrentState)
				{
					case AlertState.Calm: LightColor = Color.green; break;
					case AlertState.Suspect: LightColor = Color.yellow; break;
					case AlertState.Alert: LightColor = Color.red; break;
					default: LightColor = Color.white; break;
				}

				foreach (Light Item in _StateLights)
					Item.color = LightColor;
			}
		}
	}
	/// <summary>
	/// Whitens the lights without touching CurrentState, so the next real state change still
	/// recolours them.
	/// </summary>
	public void SetDefaultColorToStateLights()
	{
		foreach (Light Item in _StateLights)
			Item.color = Color.white;
	}

	/// <summary>
	/// A null array is replaced by an empty one on the first read, so callers can always enumerate
	/// the result.
	/// </summary>
	public IEnumerable<Transform> HackingSpots
	{
		get
		{
			if (_HackingSpots == null)
				_HackingSpots = new Transform[0];
			return _HackingSpots;
		}
	}
	
	#region AI Behaviours

	// It's bad but works.
	private bool IsEntityInFOV(EntityController Entity)
	{
		// Aims at the entity's mid-height, half its CMC height above its position, and treats its
		// CMC radius as the target's width.
		return Entity != null && IsTargetInFOV(Entity.transform.position + Vector3.up * (Entity.CharacterController.CMC.height * .5f), Entity.CharacterController.CMC.radius, Entity.transform);
	}
	/// <summary>
	/// Runs three checks in order of cost and stops at the first failure: distance minus radius
	/// against MaximumDistance, the vertical angle, then the horizontal angle. Only then does it
	/// cast up to three rays.
	/// </summary>
	private bool IsTargetInFOV(Vector3 Target, float TargetRadius = 0f, Transform TargetTransform = null)
	{
		Vector3 DeltaPosition = Target - FovSource.position;
		float Distance = DeltaPosition.magnitude;
		if (Distance - TargetRadius > m_Provider.MaximumDistance)
			return false;

		Vector3 GroundDeltaPosition = DeltaPosition;
		GroundDeltaPosition.y = 0f;
		// The target's elevation above the ground plane. It is compared with half of
		// VerticalAngle, because that value spans the whole cone.
		float VerticalAngle = Mathf.Atan2(DeltaPosition.y, GroundDeltaPosition.magnitude) * Mathf.Rad2Deg;
		if (VerticalAngle > m_Provider.VerticalAngle * .5f)
			return false;

		// The target's angular half-width as seen from the bot. It is subtracted so that a target
		// whose edge is inside the cone counts. A radius of 0.5 at 10 m gives about 2.9 degrees.
		float AnglePrecision = Mathf.Atan2(TargetRadius, GroundDeltaPosition.magnitude) * Mathf.Rad2Deg;
		// The clamp keeps Acos defined when rounding pushes the dot product just past ±1. The
		// angle is measured from the bot's own forward, not from the FOV source's forward.
		float HorizontalAngle = Mathf.Acos(Mathf.Clamp(Vector3.Dot(GroundDeltaPosition.normalized, transform.forward), -1f, 1f)) * Mathf.Rad2Deg - AnglePrecision;
		if (HorizontalAngle > m_Provider.HorizontalAngle * .5f)
			return false;

		// Three sample points on the target's near side: the point facing the watcher, and two
		// near its left and right edges pulled slightly toward the watcher. Left is Forward turned
		// a quarter turn about the vertical axis.
		Vector3 Forward = DeltaPosition.normalized;
		Vector3 Left = new Vector3(Forward.z, 0f, -Forward.x);
		Vector3 WatcherPosition = FovSource.position;
		Vector3[] TargetPoints = new Vector3[] {
			Target - Forward * TargetRadius,
			Target - Left * (TargetRadius * .95f) - Forward * (TargetRadius * .05f),
			Target + Left * (TargetRadius * .95f) - Forward * (TargetRadius * .05f)
		};
		RaycastHit Hit;
		bool Result = false;
		for (int PointIndex = 0; PointIndex < TargetPoints.Length; PointIndex++)
		{
			Vector3 TargetDeltaPosition = TargetPoints[PointIndex] - WatcherPosition;
			// Any collider hit before the point blocks the view, except the target's own collider,
			// which the points lie on or in.
			if (!Physics.Raycast(WatcherPosition, TargetDeltaPosition.normalized, out Hit, TargetDeltaPosition.magnitude) || Hit.transform == TargetTransform)
			{
				Result = true;
				break;
			}
		}
		return Result;
	}

	/// <summary>
	/// Stands still until the timeout, or until the player is seen, which raises the state to
	/// Suspect and ends the loop. A duration of zero or less means no timeout.
	/// </summary>
	private System.Collections.IEnumerator DoNothing(float Duration = 0f)
	{
		float ActionTimeout = Duration > 0f ? Time.time + Duration : float.MaxValue;

		while (CurrentState == AlertState.Calm && Time.time <= ActionTimeout)
		{
			if (PlayerController.Instance != null && IsEntityInFOV(PlayerController.Instance.ControlledEntity))
				CurrentState = AlertState.Suspect;
			yield return null;
		}

		UpdateBehaviour();
	}
	private System.Collections.IEnumerator TurnOnce(float TurnAngle)
	{
		// The turn time is the absolute angle divided by the angular speed at full turn throttle:
		// 90 degrees at 180 degrees per second gives 0.5 s. Only the sign of TurnAngle reaches the
		// throttle, so the timeout decides how far the bot turns.
		float ActionTimeout = Time.time + Mathf.Abs(TurnAngle) / Entity.Provider.GetAngularSpeed(new AnyCharacterController.MotionState(0f, 1f));

		Entity.CharacterController.TurnThrottle = Mathf.Sign(TurnAngle);

		while (CurrentState == AlertState.Calm && Time.time <= ActionTimeout)
		{
			if (PlayerController.Instance != null && IsEntityInFOV(PlayerController.Instance.ControlledEntity))
				CurrentState = AlertState.Suspect;
			yield return null;
		}

		Entity.CharacterController.TurnThrottle = 0f;

		UpdateBehaviour();
	}
	/// <summary>
	/// Moves forward at a random throttle until the timeout, until the player is seen, or until a
	/// frame passes with the position exactly unchanged, which counts as blocked.
	/// </summary>
	private System.Collections.IEnumerator MoveOnce(float Duration = 0f)
	{
		bool UncompleteMove = false;
		float ActionTimeout = Duration > 0f ? Time.time + Duration : float.MaxValue;

		Entity.CharacterController.ForwardThrottle = Random.Range(m_Provider.MoveOnceMinimumThrottle, m_Provider.MoveOnceMaximumThrottle);
		while (CurrentState == AlertState.Calm && Time.time <= ActionTimeout)
		{
			if (PlayerController.Instance != null && IsEntityInFOV(PlayerController.Instance.ControlledEntity))
				CurrentState = AlertState.Suspect;
			Vector3 CurrentPosition = transform.position;
			yield return null;
			if (CurrentPosition.Equals(transform.position))
			{
				UncompleteMove = true;
				break;
			}
		}
		Entity.CharacterController.ForwardThrottle = 0f;
		// The spot where the move ended becomes the last known one, so a Suspect state that
		// follows scans there, as Calm intends.
		m_LastKnownPositionOfLastTarget = transform.position;

		// A blocked move while still Calm turns the bot by a random angle in either direction,
		// instead of picking a new behaviour.
		if (UncompleteMove && CurrentState == AlertState.Calm)
			StartCoroutine(TurnOnce((Random.value < .5f ? -1f : 1f) * Random.Range(m_Provider.TurnOnceMinimumAngle, m_Provider.TurnOnceMaximumAngle)));
		else
			UpdateBehaviour();
	}
	
	/// <summary>
	/// While Suspect, alternates turn steps, each with a random direction and throttle, with pause
	/// steps, each of random length. It stops when the duration ends or when the player is seen,
	/// which raises the state to Alert.
	/// </summary>
	private System.Collections.IEnumerator ScanArea(float Duration)
	{
		float ActionTimeout = Duration > 0f ? Time.time + Duration : float.MaxValue;
		// MinValue makes the first frame start a step at once.
		float TurnTimeout = float.MinValue;

		while (CurrentState == AlertState.Suspect && Time.time <= ActionTimeout)
		{
			if (PlayerController.Instance != null && IsEntityInFOV(PlayerController.Instance.ControlledEntity))
				CurrentState = AlertState.Alert;
			else if (Time.time > TurnTimeout)
			{
				// A zero throttle means the last step was a pause, so a turn starts. Otherwise the
				// turn stops and a pause starts.
				if (Entity.CharacterController.TurnThrottle == 0f)
				{
					Entity.CharacterController.TurnThrottle = (Random.value < .5f ? -1f : 1f) * Random.Range(m_Provider.ScanAreaMinimumThrottle, m_Provider.ScanAreaMaximumThrottle);
					float AngularSpeed = Entity.Provider.GetAngularSpeed(new AnyCharacterController.MotionState(0f, 1f));
					TurnTimeout = Time.time + Random.Range(m_Provider.ScanAreaMinimumStepDuration, Mathf.Min(1f, AngularSpeed > 0f ? m_Provider.ScanAreaMaximumStepDuration * 360f / AngularSpeed : m_Provider.ScanAreaMaximumStepDuration));
				}
				else
				{
					Entity.CharacterController.TurnThrottle = 0f;
					TurnTimeout = Time.time + Random.Range(m_Provider.ScanAreaMinimumStepDuration, m_Provider.ScanAreaMaximumStepDuration);
				}
			}
			yield return null;
		}

		// Running out of time without seeing the player calms the bot. An Alert reached during the
		// scan is kept.
		if (CurrentState != AlertState.Alert)
			CurrentState = AlertState.Calm;
		Entity.CharacterController.TurnThrottle = 0f;

		UpdateBehaviour();
	}
	/// <summary>
	/// Used in Alert when no skill applies to the player. It keeps facing the player until the
	/// player leaves view, then drops to Suspect.
	/// </summary>
	private System.Collections.IEnumerator TurnToTargetPlayer()
	{
		while (CurrentState == AlertState.Alert)
		{
			if (PlayerController.Instance == null || !IsEntityInFOV(PlayerController.Instance.ControlledEntity))
				CurrentState = AlertState.Suspect;
			else
			{
				EntityController Player = PlayerController.Instance.ControlledEntity;
				Entity.CharacterController.SetTurnThrottleToLookAt(Player.transform.position, false);
			}
			yield return null;
		}

		Entity.CharacterController.TurnThrottle = 0f;

		UpdateBehaviour();
	}
	/// <summary>
	/// Walks toward the last known position until the player is seen, which gives Alert, or until a
	/// frame passes without movement, meaning the bot has arrived within the threshold or is stuck.
	/// With no player instance the state stays Suspect and the loop ends.
	/// </summary>
	private System.Collections.IEnumerator ReachLastKnownPositionOfLastTarget()
	{
		float DistanceThreshold = Entity.CharacterController.CMC.radius * .5f;
		
		while (CurrentState == AlertState.Suspect)
		{
			if (PlayerController.Instance == null || IsEntityInFOV(PlayerController.Instance.ControlledEntity))
			{
				CurrentState = (PlayerController.Instance == null ? AlertState.Suspect : AlertState.Alert);
				break;
			}

			Entity.CharacterController.SetForwardThrottleToReach(m_LastKnownPositionOfLastTarget, DistanceThreshold);
			Vector3 CurrentPosition = transform.position;
			yield return null;
			if (CurrentPosition.Equals(transform.position))
				break;
		}

		// Resetting the spot to where the bot stands makes the next Suspect pick ScanArea instead
		// of reaching again.
		m_LastKnownPositionOfLastTarget = transform.position;
		Entity.CharacterController.ForwardThrottle = 0f;
		Entity.CharacterController.TurnThrottle = 0f;

		UpdateBehaviour();
	}
	/// <summary>
	/// Each frame while Alert and the player is in view, records the player's position for a later
	/// Suspect search. It then tries skills in turn until one is used.
	/// </summary>
	private System.Collections.IEnumerator AttackPlayer()
	{
		SortedList<float, ISkillController> OrderSkills = new SortedList<float, ISkillController>();

		while (CurrentState == AlertState.Alert)
		{
			if (PlayerController.Instance == null || !IsEntityInFOV(PlayerController.Instance.ControlledEntity))
				CurrentState = AlertState.Suspect;
			else
			{
				EntityController PlayerEntity = PlayerController.Instance.ControlledEntity;
				m_LastKnownPositionOfLastTarget = PlayerEntity.transform.position;
				// Ready and applicable skills are preferred. If none is ready, all applicable ones
				// are tried, so their ranges can still steer movement.
				ISkillController[] Skills = Entity.Skills.Where(Item => Item.Skill.IsApplicable(Entity, PlayerEntity) && Item.IsReady).ToArray();
				if (Skills.Length == 0)
					Skills = Entity.Skills.Where(Item => Item.Skill.IsApplicable(Entity, PlayerEntity)).ToArray();

				OrderSkills.Clear();
				bool Success = false;
				foreach (ISkillController Item in Skills)
				{
					Success = Item.Use(PlayerEntity, () => CurrentState == AlertState.Alert);
					if (Success)
						break;
					else if (Item != null)
					{
						// Skills out of range are keyed by how far out of range they are, so the
						// first entry needs the least movement. Two equal gaps need the same
						// movement, so the later skill takes the key over.
						float Distance = (PlayerEntity.transform.position - (Item as Base_SkillController).transform.position).magnitude;
						if (Distance < Item.MinimumDistanceToHit)
							OrderSkills[Item.MinimumDistanceToHit - Distance] = Item;
						else if (Distance > Item.MaximumDistanceToHit)
							OrderSkills[Distance - Item.MaximumDistanceToHit] = Item;
					}
				}

				// When no skill was used, the one needing the least movement decides. If the bot
				// is too close it backs away. If it is too far it walks in until the two bodies
				// are 2% beyond touching. If it is in range it stops and faces the player.
				if (!Success && OrderSkills.Count > 0)
				{
					ISkillController Skill = OrderSkills.First().Value;
					float Distance = (PlayerEntity.transform.position - (Skill as Base_SkillController).transform.position).magnitude;
					if (Distance < Skill.MinimumDistanceToHit)
						Entity.CharacterController.SetBackwardThrottleToFlee(PlayerEntity.transform.position);
					else if (Distance > Skill.MaximumDistanceToHit)
						Entity.CharacterController.SetForwardThrottleToReach(PlayerEntity.transform.position, (PlayerEntity.CharacterController.CMC.radius + Entity.CharacterController.CMC.radius) * 1.02f);
					else
					{
						Entity.CharacterController.ForwardThrottle = 0f;
						Entity.CharacterController.SetTurnThrottleToLookAt(PlayerEntity.transform.position, false);
					}
				}
				else
				{
					// A skill was used, or none was out of range: the bot stands and faces the
					// player.
					Entity.CharacterController.ForwardThrottle = 0f;
					Entity.CharacterController.SetTurnThrottleToLookAt(PlayerEntity.transform.position, false);
				}
			}
			yield return null;
		}

		Entity.CharacterController.ForwardThrottle = 0f;
		Entity.CharacterController.TurnThrottle = 0f;

		UpdateBehaviour();
	}

	/// <summary>
	/// Starts the single coroutine for the current state. It is called at the end of each behaviour
	/// coroutine and once from FinalizeStart.
	/// </summary>
	private void UpdateBehaviour()
	{
		switch (CurrentState)
		{
			default:
				return;

			case AlertState.Calm:
				m_LastKnownPositionOfLastTarget = transform.position;
				
				// One draw splits the choice. With DoNothingChance 0.3 and MoveOnceChance 0.5, a
				// value below 0.3 idles, a value from 0.3 to 0.8 moves, and anything higher turns.
				float Rnd = Random.value;
				if (Rnd < m_Provider.DoNothingChance)
					StartCoroutine(DoNothing(Random.Range(m_Provider.DoNothingMinimumDuration, m_Provider.DoNothingMaximumDuration)));
				else if (Rnd < m_Provider.DoNothingChance + m_Provider.MoveOnceChance)
					StartCoroutine(MoveOnce(Random.Range(m_Provider.MoveOnceMinimumDuration, m_Provider.MoveOnceMaximumDuration)));
				else
					StartCoroutine(TurnOnce((Random.value < .5f ? -1f : 1f) * Random.Range(m_Provider.TurnOnceMinimumAngle, m_Provider.TurnOnceMaximumAngle)));
				return;

			case AlertState.Suspect:
				// Uses exact equality, so only a bot standing on the recorded spot scans; any
				// other spot is walked to first.
				if (m_LastKnownPositionOfLastTarget.Equals(transform.position))
					StartCoroutine(ScanArea(Random.Range(m_Provider.ScanAreaMinimumDuration, m_Provider.ScanAreaMaximumDuration)));
				else
					StartCoroutine(ReachLastKnownPositionOfLastTarget());
				return;

			case AlertState.Alert:
				var PlayerEntity = PlayerController.Instance.ControlledEntity;
				// Attacks when at least one skill applies to the player's entity; otherwise the
				// bot only turns to track it.
				if (Entity.Skills.Any(Item => Item.Skill.IsApplicable(Entity, PlayerEntity)))
					StartCoroutine(AttackPlayer());
				else
					StartCoroutine(TurnToTargetPlayer());
				return;
		}
	}

	#endregion

	#region Messages

	private void Awake()
	{
		Register(this);

		// Entity is set here so that Start and FinalizeStart can use it.
		Entity = GetComponent<EntityController>();

		// The raw asset serves as the provider until FinalizeStart swaps in the health-scaled one.
		m_Provider = _Parameters;
	}

	private void OnDestroy()
	{
		Unregister(this);
	}

	private void Start()
	{
		// m_CurrentState already defaults to Calm, so this assignment changes nothing and leaves
		// the lights uncoloured.
		CurrentState = AlertState.Calm;
		StartCoroutine(FinalizeStart());
	}
	private System.Collections.IEnumerator FinalizeStart()
	{
		yield return null;

		BotValuesProvider = new ValuesProvider(this);

		yield return null;

		// Lights are sized from the provider's range and horizontal angle as they are at this
		// moment, so later health changes don't resize them.
		foreach (Light Item in _StateLights)
		{
			Item.color = Color.white;
			Item.range = BotValuesProvider.MaximumDistance;
			Item.spotAngle = BotValuesProvider.HorizontalAngle;
		}

		// Passing through Alert makes the setter see a change and paint the lights green; setting
		// Calm alone would do nothing. Alert is left within the same statement pair, before any
		// behaviour reads it.
		CurrentState = AlertState.Alert;
		CurrentState = AlertState.Calm;
		UpdateBehaviour();
	}

	#endregion
}
