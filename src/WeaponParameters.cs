/*
 * Holds weapon stats as a ScriptableObject asset. Each public underscore field is edited in the
 * Inspector and read through a read-only property of the same name. The property names match the
 * stat members of ISkillController, apart from EfficiencyLossOnHitDuration.
 */
using System;

using UnityEngine;

using UnityEngine.UI;

/// <summary>
/// Adds Data/WeaponParameters to the Assets Create menu; new assets are named New WeaponParameters
/// by default.
/// </summary>
[CreateAssetMenu(fileName = "New WeaponParameters", menuName = "Data/WeaponParameters")]
public class WeaponParameters : ScriptableObject
{
    /// <summary>
    /// Range only bounds the Inspector slider, so values set from code are not clamped, and no
    /// minimum is kept at or below its maximum.
    /// </summary>
    [Range(0, 1000)]
    public float _MinimumDistanceToHit;
    public float MinimumDistanceToHit => _MinimumDistanceToHit;

    [Range(0, 1000)]
    public float _MaximumDistanceToHit;
    public float MaximumDistanceToHit => _MaximumDistanceToHit;

    [Range(0, 1000)]
    public float _MinimumDamageOnHit;
    public float MinimumDamageOnHit => _MinimumDamageOnHit;

    [Range(0, 1000)]
    public float _MaximumDamageOnHit;
    public float MaximumDamageOnHit => _MaximumDamageOnHit;

    [Range(0, 60)]
    public float _MinimumHitDuration;
    public float MinimumHitDuration => _MinimumHitDuration;

    [Range(0, 60)]
    public float _MaximumHitDuration;
    public float MaximumHitDuration => _MaximumHitDuration;

    [Range(0, 1000)]
    public float _MinimumDamagePerSecond;
    public float MinimumDamagePerSecond => _MinimumDamagePerSecond;

    [Range(0, 1000)]
    public float _MaximumDamagePerSecond;
    public float MaximumDamagePerSecond => _MaximumDamagePerSecond;

    [Range(0, 10)]
    public float _MinimumReloadSpeed;
    public float MinimumReloadSpeed => _MinimumReloadSpeed;

    [Range(0, 10)]
    public float _MaximumReloadSpeed;
    public float MaximumReloadSpeed => _MaximumReloadSpeed;

    /// <summary>
    /// The efficiency-loss values are bounded to 0 through 1 in the Inspector.
    /// </summary>
    [Range(0, 1)]
    public float _EfficiencyLossOnDistanceToHit;
    public float EfficiencyLossOnDistanceToHit => _EfficiencyLossOnDistanceToHit;

    /// <summary>
    /// ISkillController has no member with this name.
    /// </summary>
    [Range(0, 1)]
    public float _EfficiencyLossOnHitDuration;
    public float EfficiencyLossOnHitDuration => _EfficiencyLossOnHitDuration;

    [Range(0, 1)]
    public float _EfficiencyLossOnAnyDamage;
    public float EfficiencyLossOnAnyDamage => _EfficiencyLossOnAnyDamage;

    [Range(0, 1)]
    public float _EfficiencyLossOnReload;
    public float EfficiencyLossOnReload => _EfficiencyLossOnReload;
}
