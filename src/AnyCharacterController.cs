using UnityEngine;

/// <summary>
/// Physics agnostic controller for any kind of character.
/// Even non-character objects can be controlled by it.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class AnyCharacterController : MonoBehaviour
{
    /// <summary>
    /// Default motion if none provided.
    /// </summary>
    public MotionParameters _DefaultMotion;


    /// <summary>
    /// Automatic component reference by the RequireComponent attribute.
    /// </summary>
    private CharacterController m_CMC;

    /// <summary>
    /// Motion values.
    /// </summary>
    private IMotionValuesProvider m_MotionValuesProvider;

    /// <summary>
    /// Current forward throttle.
    /// </summary>
    private float m_ForwardThrottle;

    /// <summary>
    /// Current turn throttle.
    /// </summary>
    private float m_TurnThrottle;


    /// <summary>
    /// Threshold under which throttles can be considered 0.
    /// </summary>
    public static float ThrottleZeroThreshold
    {
        get { return s_ThrottleZeroThreshold; }
        set
        {
            // Out-of-range values are ignored rather than clamped, so the threshold stays within
            // [0, 1] and keeps its previous value.
            if (value >= 0f && value <= 1f)
                s_ThrottleZeroThreshold = value;
        }
    }
    private static float s_ThrottleZeroThreshold = 0.01f;



    /// <summary>
    /// Motion responsible for controlled motion.
    /// If there is a viable provider assigned then has not to change by the user.
    /// Default is not null. Multiple types of behaviours are supported by this class for rotation and moving.
    /// </summary>
    public IMotionValuesProvider MotionValuesProvider
    {
        get { return m_MotionValuesProvider; }
        set
        {
            // Assigning null falls back to _DefaultMotion, so the provider is null only when
            // _DefaultMotion itself is unassigned, which Update treats as "do nothing".
            m_MotionValuesProvider = value ?? _DefaultMotion;
        }
    }

    /// <summary>
    /// Gets the forward throttle [-1f, 2f].
    /// Default is 0f.
    /// 1f makes the character controlled cover the default forward speed.
    /// Lower values resulting slower motion.
    /// -1f makes the character controlled cover the default backwards speed.
    /// 2f makes the character controlled cover the maximum supported forward speed.
    /// No character controller should definitely need the double of the default forward speed.
    /// </summary>
    public float ForwardThrottle
    {
        get { return m_ForwardThrottle; }
        set
        {
            value = Mathf.Clamp(value, -1f, 2f);
            // Values within the threshold snap to exactly 0, so callers can test for zero with ==
            // instead of a tolerance.
            if (Mathf.Abs(value) <= s_ThrottleZeroThreshold)
                value = 0f;
            if (value != m_ForwardThrottle)
                m_ForwardThrottle = value;
        }
    }

    /// <summary>
    /// Gets the throttle for turning [-1f, 1f].
    /// Default is 0f.
    /// 1f makes the character controlled cover the default clockwise turning speed.
    /// Lower values resulting slower motion.
    /// -1f makes the character controlled cover the default counter clockwise turning speed.
    /// </summary>
    public float TurnThrottle
    {
        get
        {
            return m_TurnThrottle;
        }
        set
        {
            value = Mathf.Clamp(value, -1f, +1f);
            if (Mathf.Abs(value) <= s_ThrottleZeroThreshold)
                value = 0f;
            if (value != m_TurnThrottle)
                m_TurnThrottle = value;
        }
    }



    /// <summary>
    /// Sets the TurnThrottle to give a motion towards TargetPosition.
    /// </summary>
    /// <returns>True on success.</returns>
    /// <param name="TargetPosition">Target position in world space.</param>
    /// <param name="OppositeDirection">True for opposite direction. Default is false.</param>
    public bool SetTurnThrottleToLookAt(Vector3 TargetPosition, bool OppositeDirection = false)
    {
        bool CompletedTask;
        return SetTurnThrottleToLookAt(TargetPosition, out CompletedTask, OppositeDirection);
    }

    /// <summary>
    /// Sets the TurnThrottle to give a motion towards TargetPosition.
    /// </summary>
    /// <returns>True on success.</returns>
    /// <param name="TargetPosition">Target position in world space.</param>
    /// <param name="CompletedTask">Gets a value indicating whether the reached the desired state.</param>
    /// <param name="OppositeDirection">True for opposite direction. Default is false.</param>
    public bool SetTurnThrottleToLookAt(Vector3 TargetPosition, out bool CompletedTask, bool OppositeDirection = false)
    {
        CompletedTask = false;

        // The probe state asks for full turn at zero forward throttle; a zero speed, or no provider,
        // would make the later division by RequiredDegreesPerFrame undefined.
        float AngularSpeed = MotionValuesProvider == null ? 0f : MotionValuesProvider.GetAngularSpeed(new MotionState(0f, 1f));
        if (AngularSpeed == 0f)
            return false;

        var TargetPositionWithoutY = TargetPosition - transform.position;
        // Flattening to the horizontal plane keeps the turn about the up axis only, matching the
        // rotation applied in Update.
        TargetPositionWithoutY.y = 0f;
        // The opposite direction is the one pointing away from the target.
        if (OppositeDirection) TargetPositionWithoutY = -TargetPositionWithoutY;

        float AngleRelativeToFacingDirection = Vector3.Angle(transform.forward, TargetPositionWithoutY);

        // The sign of the cross product's y gives the side: positive turns clockwise seen from
        // above.
        float TurningDirection = (Vector3.Cross(transform.forward, TargetPositionWithoutY).y >= 0f ? 1f : -1f);
        
        float RequiredDegreesPerFrame = AngularSpeed * Time.deltaTime;

        // The throttle is the remaining angle divided by one frame's turn at full speed. With 90
        // degrees per second and 0.02 s per frame that turn is 1.8 degrees, so 0.9 degrees left
        // gives 0.5 and 30 degrees clamps to 1.
        TurnThrottle = TurningDirection * (AngleRelativeToFacingDirection / RequiredDegreesPerFrame);
        // Completion relies on the setter snapping small results to 0.
        CompletedTask = TurnThrottle == 0f;
        return true;
    }

    /// <summary>
    /// Sets the ForwardThrottle to give a motion towards TargetPosition.
    /// Also uses SetTurnThrottleToLookAt to set the TurnThrottle.
    /// </summary>
    /// <returns>True on success.</returns>
    /// <param name="TargetPosition">Target position in world space.</param>
    /// <param name="DistanceThreshold">Minimum distance allowed between position and target position.</param>
    public bool SetForwardThrottleToReach(Vector3 TargetPosition, float DistanceThreshold = 0f)
    {
        bool CompletedTask;
        return SetForwardThrottleToReach(TargetPosition, out CompletedTask, DistanceThreshold);
    }

    /// <summary>
    /// Sets the ForwardThrottle to give a motion towards TargetPosition.
    /// Also uses SetTurnThrottleToLookAt to set the TurnThrottle.
    /// </summary>
    /// <returns>True on success.</returns>
    /// <param name="TargetPosition">Target position in world space.</param>
    /// <param name="CompletedTask">Gets a value indicating whether the reached the desired state.</param>
    /// <param name="DistanceThreshold">Minimum distance allowed between position and target position.</param>
    public bool SetForwardThrottleToReach(Vector3 TargetPosition, out bool CompletedTask, float DistanceThreshold = 0f)
    {
        // The turn throttle is set whatever the outcome below, even when this method then returns
        // false.
        SetTurnThrottleToLookAt(TargetPosition, false);
        CompletedTask = false;

        // A throttle of 2 gives the maximum supported forward speed, the largest distance one
        // frame can cover.
        float MaximumSpeed = MotionValuesProvider == null ? 0f : MotionValuesProvider.GetForwardSpeed(new MotionState(2f, 0f));
        if (MaximumSpeed == 0f)
            return false;

        var TargetPositionWithoutY = TargetPosition - transform.position;
        TargetPositionWithoutY.y = 0f;

        float DistanceToTargetPosition = TargetPositionWithoutY.magnitude;
        if (DistanceToTargetPosition > DistanceThreshold)
        {
            float RequiredDistancePerFrame = MaximumSpeed * Time.deltaTime;
            // As with turning, this is the distance left over one frame's distance at maximum
            // speed. With 5 units per second and 0.02 s per frame, 0.05 units left gives 0.5, and
            // any distance over 0.2 clamps to the cap of 2.
            ForwardThrottle = DistanceToTargetPosition / RequiredDistancePerFrame;
        }
        else
            ForwardThrottle = 0f;
        // Also true when within DistanceThreshold, since the throttle is then forced to 0.
        CompletedTask = ForwardThrottle == 0f;
        return true;
    }

    public bool SetBackwardThrottleToFlee(Vector3 TargetPosition)
    {
        bool CompletedTask;
        return SetBackwardThrottleToFlee(TargetPosition, out CompletedTask);
    }

    public bool SetBackwardThrottleToFlee(Vector3 TargetPosition, out bool CompletedTask)
    {
        CompletedTask = false;
        // Backing away keeps facing the target while moving at the default backwards speed.
        SetTurnThrottleToLookAt(TargetPosition, false);
        ForwardThrottle = -1f;
        return true;
    }

    public bool SetForwardThrottleToFlee(Vector3 TargetPosition)
    {
        bool CompletedTask;
        return SetForwardThrottleToFlee(TargetPosition, out CompletedTask);
    }

    public bool SetForwardThrottleToFlee(Vector3 TargetPosition, out bool CompletedTask)
    {
        CompletedTask = false;
        // Facing away from the target, then moving forward at the default speed.
        SetTurnThrottleToLookAt(TargetPosition, true);
        ForwardThrottle = 1f;
        return true;
    }


    public CharacterController CMC
    {
        get { return m_CMC; }
    }

    /// <summary>
    /// MonoBehaviour implementation. Do not use.
    /// </summary>
    void Awake ()
    {
        m_CMC = GetComponent<CharacterController>();
        m_MotionValuesProvider = _DefaultMotion;
        // The fields are first set to non-zero values so the setters below see a change and store
        // 0 through the normal clamp and snap path.
        m_ForwardThrottle = 1f;
        ForwardThrottle = 0f;
        m_TurnThrottle = 1f;
        TurnThrottle = 0f;
    }
    /// <summary>
    /// MonoBehaviour implementation. Do not use.
    /// </summary>
    void Update()
    {
        // With no provider the character neither turns nor moves, and gravity is skipped as well.
        if (m_MotionValuesProvider == null)
            return;

        MotionState State = new MotionState(m_ForwardThrottle, m_TurnThrottle);

        // Let's rotate!
        transform.Rotate(Vector3.up, m_MotionValuesProvider.GetAngularSpeed(State) * Time.deltaTime);
        
        // Let's walk!
        var Movement = Vector3.zero;
        // Gravity is added as a velocity and then scaled by deltaTime along with the movement, so
        // falling speed stays constant and does not accumulate.
        Movement += transform.forward * m_MotionValuesProvider.GetForwardSpeed(State);
        // Apply gravity feeling let's fall!
        Movement += Physics.gravity;
        // As always don't forget time.
        m_CMC.Move(Movement * Time.deltaTime);
    }

    public struct MotionState
    {
        public float ForwardThrottle
        {
            get; private set;
        }
        public float TurnThrottle
        {
            get; private set;
        }

        public MotionState(float ForwardThrottle, float TurnThrottle)
        {
            this.ForwardThrottle = ForwardThrottle;
            this.TurnThrottle = TurnThrottle;
        }
    }
    public interface IMotionValuesProvider
    {
        float GetForwardSpeed(MotionState State);
        float GetAngularSpeed(MotionState State);
    }
}
