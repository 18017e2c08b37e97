/*
 * Defines a skill as an editor asset holding a name, a description, the flag set of targets it may
 * hit and its controller prefab. IsApplicable works out the target's role relative to the player's
 * entity.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Skill", menuName = "Data/Skill")]
public class Skill : ScriptableObject
{
    [System.Flags]
    public enum TargetType { None = 0, Self = 1 << 0, Player = 1 << 1, OtherBot = 1 << 2, EnemyBot = 1 << 3 }

    public string _Name;
    public string _Description;
    public TargetType _TargetTypes;
    public Base_SkillController SkillControllerPrefab;

    public string Name { get { return _Name; } }
    public string Description { get { return _Description; } }
    public TargetType TargetTypes { get { return _TargetTypes; } }

    public bool IsTargetTypeValid(TargetType TargetType)
    {
        // Every bit of the argument must be set in _TargetTypes, and None never passes. For
        // example, with Self|EnemyBot (9) and EnemyBot (8), 9 & 8 = 8, so the result is true.
        return (TargetType != TargetType.None) && ((_TargetTypes & TargetType) == TargetType);
    }

    /// <summary>
    /// With no target, only a skill with no target types applies. Self is checked before roles.
    /// When the source is the player's entity, any other target counts as an enemy bot. With no
    /// PlayerController, every other target counts as another bot.
    /// </summary>
    public bool IsApplicable(EntityController SourceEntity, EntityController OtherEntity = null)
    {
        if (SourceEntity == null) return false;
        if (OtherEntity == null) return _TargetTypes == TargetType.None;
        if (OtherEntity.Equals(SourceEntity)) return IsTargetTypeValid(TargetType.Self); // self
        if (PlayerController.Instance != null)
        {
            var Player = PlayerController.Instance.ControlledEntity;
            if (SourceEntity.Equals(Player)) return IsTargetTypeValid(TargetType.EnemyBot); // enemy bot from player
            if (OtherEntity.Equals(Player)) return IsTargetTypeValid(TargetType.Player); // player from enemy bot
        }
        return IsTargetTypeValid(TargetType.OtherBot); // bot from non-player enemy bot
    }
}
