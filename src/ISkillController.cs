/*
 * Defines the contract for a controller that binds a Skill to an EntityController through
 * Initialize, reports readiness, runs Use gated by predicate delegates with an optional target,
 * and exposes stat ranges.
 */
using System;

public interface ISkillController
{
    EntityController Entity { get; }
    Skill Skill { get; }
    bool Initialize(Skill Skill, EntityController Entity);

    bool IsReady { get; }

    bool Use(params Func<bool>[] Predicates);
    bool Use(EntityController OtherEntity, params Func<bool>[] Predicates);

    float MinimumDistanceToHit { get; }
    float MaximumDistanceToHit { get; }
    float MinimumDamageOnHit { get; }
    float MaximumDamageOnHit { get; }
    float MinimumHitDuration { get; }
    float MaximumHitDuration { get; }
    float MinimumDamagePerSecond { get; }
    float MaximumDamagePerSecond { get; }
    float MinimumReloadSpeed { get; }
    float MaximumReloadSpeed { get; }
    /// <summary>
    /// Efficiency losses are single values rather than minimum and maximum pairs.
    /// </summary>
    float EfficiencyLossOnDistanceToHit { get; }
    float EfficiencyLossOnAnyDamage { get; }
    float EfficiencyLossOnReload { get; }
}
