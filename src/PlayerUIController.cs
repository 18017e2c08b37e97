/*
 * Drives the player HUD from static events raised by PlayerController, EntityController and
 * SkillController_EnergyGun. Awake hides the end panels, puts every panel in its empty state, then
 * starts a coroutine that subscribes all handlers once a player controls an entity. Each handler
 * maps an event argument onto text and a panel colour. A NaN value means there is nothing to show:
 * the text reads "none" or is cleared, and the panel gets the disabled colour.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PlayerUIController : MonoBehaviour
{
    public Text _HealthValue;

    public Image _BoostSkillPanel;
    public Text _BoostValue;

    public Image _HackSkillPanel;
    public Text _HackValue;

    public Image _ControlSkillPanel;
    public Text _ControlValue;

    public Image[] _SkillPanels;
    public Text[] _SkillNames;
    public Text[] _SkillValues;

    public Image _VictoryPanel;
    public Image _GameOverPanel;

    public Color _EnabledSkillPanelColor;
    public Color _DisabledSkillPanelColor;

    /// <summary>
    /// SetActive acts on the whole GameObject, so its child objects are hidden or shown along with
    /// it.
    /// </summary>
    private void Show(Component UIElement, bool IsShown = true)
    {
        UIElement.gameObject.SetActive(IsShown);
    }
    
    private void Hide(Component UIElement)
    {
        Show(UIElement, false);
    }

    /// <summary>
    /// Only the tint changes here. A "disabled" panel stays visible and just takes the disabled
    /// colour.
    /// </summary>
    private void EnablePanel(Image Panel, bool IsEnabled = true)
    {
        Panel.color = IsEnabled ? _EnabledSkillPanelColor : _DisabledSkillPanelColor;
    }
    
    private void DisablePanel(Image Panel)
    {
        EnablePanel(Panel, false);
    }
    
    /// <summary>
    /// A null entity and zero health both read "dead". Otherwise HealthPercent is shown as a
    /// percentage, for example 0.756 gives "75.6 %".
    /// </summary>
    private void UpdatePlayerHealth(EntityController Entity)
    {
        if ((Entity == null) || (Entity.HealthPercent == 0f)) 
            _HealthValue.text = "dead";
        else _HealthValue.text = string.Format("{0:0.0} %", Entity.HealthPercent * 100);
    }

    /// <summary>
    /// The argument is a fraction of the maximum charge, so 0.5 shows "50.0 %". Calling with no
    /// argument, as ResetPlayerPanel does, gives the empty state.
    /// </summary>
    private void UpdateBoostCharge(float RemainingBoostCharge = float.NaN)
    {
        if (float.IsNaN(RemainingBoostCharge))
        {
            DisablePanel(_BoostSkillPanel);
            _BoostValue.text = "none";
        }
        else
        {
            EnablePanel(_BoostSkillPanel);
            _BoostValue.text = string.Format("{0:0.0} %", RemainingBoostCharge * 100);
        }
    }
    
    /// <summary>
    /// Called from the OnBotHackingAvailable handler. It only tints the hack panel. The percentage
    /// text is handled by UpdateHackingProgress.
    /// </summary>
    private void ActivateHackSkill(PlayerController Player, BotController Bot)
    {
        EnablePanel(_HackSkillPanel);
    }

    private void DesactivateHackSkill(PlayerController Player, BotController Bot)
    {
        DisablePanel(_HackSkillPanel);
    }

    /// <summary>
    /// PlayerController sends NaN when a hack ends or the bot leaves range. The panel colour is
    /// left to the availability events.
    /// </summary>
    private void UpdateHackingProgress(float ProgressValue = float.NaN)
    {
        if (float.IsNaN(ProgressValue))
        {
            _HackValue.text = "none";
        }
        else
        {
            _HackValue.text = string.Format("{0:0.0} %", ProgressValue * 100);
        }
    }

    /// <summary>
    /// RemainingEntityControlTime is NaN for the default character, so the panel is disabled while
    /// no bot is controlled. A bot's remaining seconds show with one decimal, for example 3.27
    /// gives "3.3 s".
    /// </summary>
    private void UpdateControlTime(float RemainingTime = float.NaN)
    {
        if (float.IsNaN(RemainingTime))
        {
            DisablePanel(_ControlSkillPanel);
            _ControlValue.text = "none";
        }
        else
        {
            EnablePanel(_ControlSkillPanel);
            _ControlValue.text = string.Format("{0:0.0} s", RemainingTime);
        }
    }

    /// <summary>
    /// The panel takes the enabled colour only at exactly 1, meaning fully charged. At 0.4 it shows
    /// "40.0 %" in the disabled colour. SkillIndex must be valid for all three skill arrays.
    /// </summary>
    private void UpdateSkillValue(int SkillIndex, float ReloadValue = float.NaN)
    {
        if (float.IsNaN(ReloadValue))
        {
            DisablePanel(_SkillPanels[SkillIndex]);
            _SkillValues[SkillIndex].text = "";
        }
        else
        {
            EnablePanel(_SkillPanels[SkillIndex], ReloadValue == 1f);
            _SkillValues[SkillIndex].text = string.Format("{0:0.0} %", ReloadValue * 100);
        }
    }

    /// <summary>
    /// Assumes _SkillNames is at least as long as _SkillPanels. Clearing the names also clears the
    /// keys that the power-charge handler uses to find a slot.
    /// </summary>
    private void ResetPlayerPanel()
    {
        DisablePanel(_ControlSkillPanel);
        DisablePanel(_HackSkillPanel);
        DisablePanel(_BoostSkillPanel);
        UpdateHackingProgress();
        UpdateControlTime();
        UpdateBoostCharge();
        for (int SkillIndex = 0; SkillIndex < _SkillPanels.Length; ++SkillIndex)
        {
            _SkillNames[SkillIndex].text = "";
            UpdateSkillValue(SkillIndex);
        }
    }

    /// <summary>
    /// Subscriptions wait until a player exists and controls an entity, so the first
    /// OnPlayerSpawned has already fired; its handler is then run once for it.
    /// </summary>
    private IEnumerator InitializeOnceReady()
    {
        // Waiting until the instance of player controller exists in the scene, cool for the tutorial
        while((PlayerController.Instance == null) || (PlayerController.Instance.ControlledEntity == null))
            yield return null;
        
        PlayerController.OnPlayerGameDone += (Player, Victory) =>
            Show((Victory) ? _VictoryPanel : _GameOverPanel);
        
        EntityController.OnHealthChanged += (Entity) =>
            { if ((PlayerController.Instance != null) && (Entity == PlayerController.Instance.ControlledEntity)) UpdatePlayerHealth(Entity); };

        // Rebuilds the panel on every spawn. Skills fill slots in the order they are listed. Only
        // energy guns get an initial charge value; other skills keep an enabled panel with empty
        // value text.
        PlayerController.OnEventMethod UpdatePlayerPanel = (Player) =>
        {
            ResetPlayerPanel();
            if ((Player.ControlledEntity != null) && !Player.ControlledEntity.IsDefaultPlayerCharacter)
            {
                int SkillIndex = -1;
                foreach (ISkillController Skill in Player.ControlledEntity.Skills)
                {
                    SkillIndex++;
                    // Extra skills beyond the number of panels are not shown.
                    if (SkillIndex == _SkillPanels.Length) break;
                    EnablePanel(_SkillPanels[SkillIndex]);
                    _SkillNames[SkillIndex].text = Skill.Skill.Name;
                    if (Skill is SkillController_EnergyGun) UpdateSkillValue(SkillIndex, (Skill as SkillController_EnergyGun).PowerCharge);
                }
            }
            UpdatePlayerHealth(Player.ControlledEntity);
            UpdateControlTime(Player.RemainingEntityControlTime);
        };
        PlayerController.OnPlayerSpawned += UpdatePlayerPanel;
        UpdatePlayerPanel(PlayerController.Instance);

        PlayerController.OnBoostChargeChanged += (Player, BoostValue) =>
            UpdateBoostCharge(BoostValue);

        PlayerController.OnBotHackingAvailable += (Player, Bot) =>
            ActivateHackSkill(Player, Bot);

        PlayerController.OnBotHackingUnavailable += (Player, Bot) =>
            DesactivateHackSkill(Player, Bot);

        PlayerController.OnBotHackingProgress += (Player, Bot, ProgressValue) =>
            UpdateHackingProgress(ProgressValue);

        PlayerController.OnEntityControlProgress += (Player, Entity, RemainingTime) =>
            UpdateControlTime(RemainingTime);

        // Charge changes from entities other than the controlled one are ignored. The slot is
        // found by matching the displayed name, so when two skills share a name, the first
        // matching slot is updated.
        SkillController_EnergyGun.OnPowerChargeChanged += (EmitterSkill, PowerCharge) =>
        {
            if ((PlayerController.Instance != null) && (EmitterSkill.Entity == PlayerController.Instance.ControlledEntity))
                for (int SkillIndex = 0; SkillIndex < _SkillPanels.Length; ++SkillIndex)
                    if (_SkillNames[SkillIndex].text.Equals(EmitterSkill.Skill.Name))
                    {
                        UpdateSkillValue(SkillIndex, PowerCharge);
                        return;
                    }
        };
    }
    
    /// <summary>
    /// Resetting before the coroutine starts means the HUD shows its empty state while no player
    /// exists yet.
    /// </summary>
    private void Awake()
    {
        Hide(_VictoryPanel);
        Hide(_GameOverPanel);
        ResetPlayerPanel();

        StartCoroutine(InitializeOnceReady());
    }
}
