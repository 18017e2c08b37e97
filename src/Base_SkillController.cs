/*
 * Abstract base for skill controllers that binds a Skill and its owning EntityController, checks
 * whether the skill may be used, and exposes weapon values scaled by the owner's health.
 * Initialize must succeed before Use or any scaled getter is called, because they all read Entity
 * or Skill. Scaled values interpolate from a per-category efficiency-loss factor at zero health up
 * to the full parameter at full health.
 */
using System;
using UnityEngine;

public abstract class Base_SkillController : MonoBehaviour, ISkillController
{
    public WeaponParameters _Parameters;


    public abstract bool IsReady
    {
        get;
    }

    public EntityController Entity
    {
        get; private set;
    }
    public Skill Skill
    {
        get; private set;
    }

    /// <summary>
    /// Returns false and leaves Entity and Skill unchanged when either argument is null.
    /// </summary>
    public virtual bool Initialize(Skill Skill, EntityController Entity)
    {
        if (Entity == null || Skill == null)
            return false;

        this.Entity = Entity;
        this.Skill = Skill;

        return true;
    }


    public bool Use(params Func<bool>[] Predicates)
    {
        return Use(null, Predicates);
    }

    /// <summary>
    /// Fails when no Skill is bound or it is not applicable between Entity and OtherEntity (null
    /// when called through the overload without a target). Predicates are not evaluated here, so
    /// overrides that accept them must test them themselves.
    /// </summary>
    public virtual bool Use(EntityController OtherEntity, params Func<bool>[] Predicates)
    {
        if (Skill == null || !Skill.IsApplicable(Entity, OtherEntity))
            return false;
        return true;
    }



    /// <summary>
    /// Not health-scaled, so the minimum stays fixed while the maximum shrinks.
    /// </summary>
    public float MinimumDistanceToHit
    {
        get { return _Parameters.MinimumDistanceToHit; }
    }
    /// <summary>
    /// Mathf.Lerp clamps HealthPercent to [0, 1]; with a loss of 0.5, half health and a parameter
    /// of 20, the factor is 0.75 and the result 15.
    /// </summary>
    public float MaximumDistanceToHit
    {
        get { return Mathf.Lerp(_Parameters.EfficiencyLossOnDistanceToHit, 1f, Entity.HealthPercent) * _Parameters.MaximumDistanceToHit; }
    }
    public float MinimumDamageOnHit
    {
        get { return Mathf.Lerp(_Parameters.EfficiencyLossOnAnyDamage, 1f, Entity.HealthPercent) * _Parameters.MinimumDamageOnHit; }
    }
    public float MaximumDamageOnHit
    {
        get { return Mathf.Lerp(_Parameters.EfficiencyLossOnAnyDamage, 1f, Entity.HealthPercent) * _Parameters.MaximumDamageOnHit; }
    }
    public float MinimumHitDuration
    {
        get { return Mathf.Lerp(_Parameters.EfficiencyLossOnHitDuration, 1f, Entity.HealthPercent) * _Parameters.MinimumHitDuration; }
    }
    public float MaximumHitDuration
    {
        get { return Mathf.Lerp(_Parameters.EfficiencyLossOnHitDuration, 1f, Entity.HealthPercent) * _Parameters.MaximumHitDuration; }
    }
    public float MinimumDamagePerSecond
    {
        get { return Mathf.Lerp(_Parameters.EfficiencyLossOnAnyDamage, 1f, Entity.HealthPercent) * _Parameters.MinimumDamagePerSecond; }
    }
    public float MaximumDamagePerSecond
    {
        get { return Mathf.Lerp(_Parameters.EfficiencyLossOnAnyDamage, 1f, Entity.HealthPercent) * _Parameters.MaximumDamagePerSecond; }
    }
    public float MinimumReloadSpeed
    {
        get { return Mathf.Lerp(_Parameters.EfficiencyLossOnReload, 1f, Entity.HealthPercent) * _Parameters.MinimumReloadSpeed; }
    }
    public float MaximumReloadSpeed
    {
        get { return Mathf.Lerp(_Parameters.EfficiencyLossOnReload, 1f, Entity.HealthPercent) * _Parameters.MaximumReloadSpeed; }
    }
    public float EfficiencyLossOnDistanceToHit
    {
        get { return _Parameters.EfficiencyLossOnDistanceToHit; }
    }
    public float EfficiencyLossOnAnyDamage
    {
        get { return _Parameters.EfficiencyLossOnAnyDamage; }
    }
    public float EfficiencyLossOnReload
    {
        get { return _Parameters.EfficiencyLossOnReload; }
    }
}
