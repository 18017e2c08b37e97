/*
 * Holds one bot type's tuning as an editor-created asset and returns every value unchanged through
 * BotController.IValuesProvider. BotController reads it directly until its health-scaled
 * ValuesProvider takes over, and that provider still reads these fields for every value. The Range
 * attributes bound the inspector sliders.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New BotParameters", menuName = "Data/BotParameters")]
public class BotParameters : ScriptableObject, BotController.IValuesProvider
{
	// Bot values
	[Range(0f, 360f)] public float _HorizontalAngle;
	/// <summary>
	/// Like _HorizontalAngle above, this is a full cone width in degrees, and the view check halves
	/// it.
	/// </summary>
	[Range(0f, 180f)] public float _VerticalAngle;
	/// <summary>
	/// How far the bot can see; also used as the state lights' range.
	/// </summary>
	[Range(0f, 1000f)] public float _MaximumDistance;

	// Do nothing
	[Range(0f, 1f)] public float _DoNothingChance;
	/// <summary>
	/// Seconds. The two bounds feed Random.Range, and a drawn value of zero means idling with no
	/// timeout.
	/// </summary>
	[Range(0f, 60f)] public float _DoNothingMinimumDuration;
	[Range(0f, 60f)] public float _DoNothingMaximumDuration;

	// Move once
	[Range(0f, 1f)] public float _MoveOnceChance;
	/// <summary>
	/// Seconds. A drawn value of zero means moving until blocked or until the player is seen.
	/// </summary>
	[Range(0f, 60f)] public float _MoveOnceMinimumDuration;
	[Range(0f, 60f)] public float _MoveOnceMaximumDuration;
	/// <summary>
	/// Forward throttle bounds, drawn once per move.
	/// </summary>
	[Range(0f, 2f)] public float _MoveOnceMinimumThrottle;
	[Range(0f, 2f)] public float _MoveOnceMaximumThrottle;

	// Turn once
	[Range(0f, 180f)] public float _TurnOnceMinimumAngle;
	/// <summary>
	/// Degrees. A value is drawn for each turn and given a random sign.
	/// </summary>
	[Range(0f, 180f)] public float _TurnOnceMaximumAngle;

	// Scan area
	[Range(0f, 60f)] public float _ScanAreaMinimumDuration;
	/// <summary>
	/// Seconds spent scanning before the bot calms down.
	/// </summary>
	[Range(0f, 60f)] public float _ScanAreaMaximumDuration;
	[Range(0f, 1f)] public float _ScanAreaMinimumThrottle;
	/// <summary>
	/// Turn throttle magnitudes for scan steps; the sign is chosen at random.
	/// </summary>
	[Range(0f, 1f)] public float _ScanAreaMaximumThrottle;
	[Range(0f, 60f)] public float _ScanAreaMinimumStepDuration;
	/// <summary>
	/// Bounds on the length of each pause step; the length of each turn step is also drawn starting
	/// from the minimum.
	/// </summary>
	[Range(0f, 60f)] public float _ScanAreaMaximumStepDuration;


	#region Implementation of BotController.IValuesProvider
	/// <summary>
	/// Plain pass-throughs with no scaling.
	/// </summary>
	public float HorizontalAngle { get { return _HorizontalAngle; } }
	public float VerticalAngle { get { return _VerticalAngle; } }
	public float MaximumDistance { get { return _MaximumDistance; } }

	public float DoNothingChance { get { return _DoNothingChance; } }
	public float DoNothingMinimumDuration { get { return _DoNothingMinimumDuration; } }
	public float DoNothingMaximumDuration { get { return _DoNothingMaximumDuration; } }

	/// <summary>
	/// The Calm roll leaves 1 minus (DoNothingChance + MoveOnceChance) for turning, so with a sum
	/// above 1 Calm never picks a turn directly.
	/// </summary>
	public float MoveOnceChance { get { return _MoveOnceChance; } }
	public float MoveOnceMinimumDuration { get { return _MoveOnceMinimumDuration; } }
	public float MoveOnceMaximumDuration { get { return _MoveOnceMaximumDuration; } }
	public float MoveOnceMinimumThrottle { get { return _MoveOnceMinimumThrottle; } }
	public float MoveOnceMaximumThrottle { get { return _MoveOnceMaximumThrottle; } }

	public float TurnOnceMinimumAngle { get { return _TurnOnceMinimumAngle; } }
	public float TurnOnceMaximumAngle { get { return _TurnOnceMaximumAngle; } }

	public float ScanAreaMinimumDuration { get { return _ScanAreaMinimumDuration; } }
	public float ScanAreaMaximumDuration { get { return _ScanAreaMaximumDuration; } }
	public float ScanAreaMinimumThrottle { get { return _ScanAreaMinimumThrottle; } }
	public float ScanAreaMaximumThrottle { get { return _ScanAreaMaximumThrottle; } }
	public float ScanAreaMinimumStepDuration { get { return _ScanAreaMinimumStepDuration; } }
	public float ScanAreaMaximumStepDuration { get { return _ScanAreaMaximumStepDuration; } }
	#endregion
}
