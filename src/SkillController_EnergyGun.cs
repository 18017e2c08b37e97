using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Beam weapon: the first hit needs a full charge and deals a burst, then damage continues per
/// second until a timeout, a failed predicate or a lost line of fire. It reloads after each shot.
/// </summary>
public class SkillController_EnergyGun : Base_SkillController
{
    public delegate void OnEventMethod(ISkillController Skill);
    public delegate void OnEventMethod<T>(ISkillController Skill, T Argument);
    public static event OnEventMethod<float> OnPowerChargeChanged;

    public static void ClearEvents()
    {
        if (OnPowerChargeChanged != null)
            foreach (OnEventMethod<float> EventInstance in OnPowerChargeChanged.GetInvocationList())
                OnPowerChargeChanged -= EventInstance;
    }

    public float PowerCharge { get; private set; }
    private LineRenderer[] m_LineRenderers;

    public override bool Initialize(Skill Skill, EntityController Entity)
    {
        if (!base.Initialize(Skill, Entity)) return false;
        // A newly initialized gun starts half charged and reloads from there.
        PowerCharge = 0.5f;
        StartCoroutine(Reload());
        return true;
    }

    public override bool IsReady { get { return (PowerCharge == 1f); } }

    public override bool Use(EntityController OtherEntity, params System.Func<bool>[] Predicates)
    {
        if (!base.Use(OtherEntity, Predicates)) return false; // if still in use or unapplicable
        if (PowerCharge < 1f) return false; // if not fully charged
        if (!IsInFireRange(OtherEntity)) return false; // if no raycast between the entity and other entity
        // Continuing to fire on others entity, with additionnal condition based on raycast
        System.Array.Resize(ref Predicates, Predicates.Length + 1);
        Predicates[Predicates.Length-1] = () => IsInFireRange(OtherEntity);
        StartCoroutine(Fire(OtherEntity, Predicates));
        return true;
    }

    private bool IsInFireRange(EntityController OtherEntity)
    {
        // The raycast fires from any entity that uses the skill in their place, to the other entity place, as long as the target can be shooted upon
        Vector3 RayOrigin, RayDestination;
        // Accessing the transform of a destroyed target throws, so that case is treated as out of
        // range.
        try
        {
            RayOrigin = transform.position;
            RayDestination = OtherEntity.transform.position + Vector3.up;
        }
        catch
        {
            // Can't check if any OtherEntity anyway
            return false;
        }
        Vector3 Direction = RayDestination - RayOrigin;
        // The range is measured horizontally, but the ray is cast from the gun's own height.
        Direction.y = 0f;
        Debug.DrawRay(RayOrigin, Direction.normalized * Direction.magnitude);

        float Distance = Direction.magnitude;
        if ((Distance >= MinimumDistanceToHit) && (Distance <= MaximumDistanceToHit))
        {
            // Firing is allowed when nothing blocks the ray or the first hit is the shooter or the
            // target.
            return !Physics.Raycast(RayOrigin, Direction.normalized, out RaycastHit Hit, Direction.magnitude)
                || Hit.transform.Equals(transform) || Hit.transform.Equals(OtherEntity.transform);
        }

        return false;
    }

    private IEnumerator Reload()
    {
        // Charge does not rise while the entity has no Provider, but the loop keeps waiting.
        while (PowerCharge < 1f)
        {
            // Charging up over time, with a randomized charge speed
            if (Entity.Provider != null)
            {
                float NewPowerCharge = Mathf.Clamp01(PowerCharge + Random.Range(MinimumReloadSpeed, MaximumReloadSpeed) * Time.deltaTime);
                if(NewPowerCharge != PowerCharge)
                {
                    PowerCharge = NewPowerCharge;
                    if (OnPowerChargeChanged != null) OnPowerChargeChanged.Invoke(this, PowerCharge);
                }
            }
            yield return null;
        }

        PowerCharge = 1f;
        if (OnPowerChargeChanged != null) OnPowerChargeChanged.Invoke(this, PowerCharge);
    }

    private IEnumerator Fire(EntityController TargetedEntity, params System.Func<bool>[] Predicates)
    {
        // Same behaviour for entities and bots
        float FireTimeout = Time.time + Random.Range(MinimumHitDuration, MaximumHitDuration);
        while ((Time.time <= FireTimeout) && Predicates.All(Predicate => Predicate()))
        {
            if ((PlayerController.Instance == null) || (PlayerController.Instance.ControlledEntity == null)) break; // disengage if game is done (for the tutorial)
            // Only a full charge allows the opening burst, and the burst drops the charge to 0.
            // Every later frame deals damage per second scaled by the frame time.
            if (PowerCharge == 1f)
            {
                // Hitting on first frame, with full charge needed
                TargetedEntity.TakeDamage(Random.Range(MinimumDamageOnHit, MaximumDamageOnHit));
                PowerCharge = 0f;
                if (OnPowerChargeChanged != null) OnPowerChargeChanged.Invoke(this, PowerCharge);

                // Enabling the energy bean renderers at hit
                foreach (LineRenderer LineRendererInstance in m_LineRenderers)
                    LineRendererInstance.enabled = true;
            }
            else
            {
                // Hitting over time after middle frame, with any charge
                TargetedEntity.TakeDamage(Random.Range(MinimumDamagePerSecond, MaximumDamagePerSecond) * Time.deltaTime);
            }

            // Updating energy beans
            foreach (LineRenderer LineRendererInstance in m_LineRenderers)
                LineRendererInstance.SetPosition(LineRendererInstance.positionCount - 1, transform.InverseTransformPoint(TargetedEntity.transform.position + Vector3.up));

            yield return null;
        }

        // Disabling the energy beams at the end of fire
        foreach (LineRenderer LineRendererInstance in m_LineRenderers)
            LineRendererInstance.enabled = false;

        // Reloading the entity
        StartCoroutine(Reload());
    }

    private void Awake()
    {
        PowerCharge = 0f;
        m_LineRenderers = GetComponentsInChildren<LineRenderer>(true);
        foreach (LineRenderer LineRendererInstance in m_LineRenderers)
            LineRendererInstance.enabled = false;
    }
}
