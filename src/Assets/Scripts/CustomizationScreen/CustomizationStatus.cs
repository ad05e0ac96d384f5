/*
 * Shows one unit's stats on the customization screen. It stores the unit sent with the
 * unit-changed message, then rewrites every label, fill bar and status icon from that unit
 * whenever equipment changes, an item is used or an attribute is unlocked. Update only animates
 * the health bar background, pulsing it toward the critical color while the stored unit is at or
 * below a quarter of its health. UpdateTexts reads the stored unit without a null check, so it
 * relies on the unit-changed message having arrived before any of the other three messages fire.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CustomizationStatus : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI nameLabel, levelLabel, healthValue, manaValue, furyValue, experienceValue, 
        glanceValue, critChanceValue, statusResValue;

    [SerializeField]
    private Image charPortrait, healthFillBar, healthBarBackground, manaFillBar, furyFillBar, experienceFillBar, backgroundImage;

    [SerializeField]
    private StatusEffectIcon[] statusEffectIcons;

    private Unit unit;

    void Awake()
    {
        // Only the unit-changed handler takes a payload; the other three carry none and refresh
        // from the unit already stored.
        AbstractMessenger<CustomizationMessages>.AddHandler<Unit>(CustomizationMessages.CustomizeUnitChanged, SetUnit);
        AbstractMessenger<CustomizationMessages>.AddHandler(CustomizationMessages.CustomizeEquipmentChanged, UpdateTexts);
        AbstractMessenger<CustomizationMessages>.AddHandler(CustomizationMessages.CustomizeItemUsed, UpdateTexts);
        AbstractMessenger<CustomizationMessages>.AddHandler(CustomizationMessages.AttributeUnlocked, UpdateTexts);

        healthBarBackground.color = DCColors.healthBarGreen;
    }
    void OnDestroy()
    {
        // Mirrors the four registrations in Awake one for one, with matching handler signatures.
        AbstractMessenger<CustomizationMessages>.RemoveHandler<Unit>(CustomizationMessages.CustomizeUnitChanged, SetUnit);
        AbstractMessenger<CustomizationMessages>.RemoveHandler(CustomizationMessages.CustomizeEquipmentChanged, UpdateTexts);
        AbstractMessenger<CustomizationMessages>.RemoveHandler(CustomizationMessages.CustomizeItemUsed, UpdateTexts);
        AbstractMessenger<CustomizationMessages>.RemoveHandler(CustomizationMessages.AttributeUnlocked, UpdateTexts);
    }
    private void OnDisable()
    {
        // Resetting on disable means the bar never reappears in a half-pulsed color when the
        // screen is shown again.
        healthBarBackground.color = DCColors.healthBarGreen;
    }

    private void SetUnit(Unit unit)
    {
        this.unit = unit;
        UpdateTexts();
    }

    private void Update()
    {
        // At or below 0.25 normalized health the color oscillates: PingPong(Time.time * 2, 1) goes
        // 0 to 1 and back once per second, so at Time.time 0.75 it gives 0.5, halfway between
        // green and critical. Once health rises above the threshold, the color stays where it was
        // until UpdateTexts or OnDisable resets it.
        if(unit && unit.NormalizedHealth <= .25f)
        {
            healthBarBackground.color = Color.Lerp(DCColors.healthBarGreen, DCColors.healthBarCritical, Mathf.PingPong(Time.time * 2, 1));
        }
    }

    public void UpdateTexts()
    {
        nameLabel.text = unit.LocalizedName;
        levelLabel.text = unit.level.ToString();
        charPortrait.sprite = unit.Portrait;

        healthFillBar.fillAmount = unit.NormalizedHealth;
        manaFillBar.fillAmount = unit.NormalizedMana;
        furyFillBar.fillAmount = unit.NormalizedFocus;
        experienceFillBar.fillAmount = unit.NormalizedLevel;

        backgroundImage.color = unit.customizationColor;

        // This reset also clears any pulse color left over when health has moved back above the
        // critical threshold.
        healthBarBackground.color = DCColors.healthBarGreen;

        healthValue.text = unit.Health.ToString() + "/" + unit.MaxHealth.ToString();
        manaValue.text = unit.Mana.ToString() + "/" + unit.MaxMana.ToString();
        // Focus is shown out of a fixed 100, the same value that triggers the GreaterFocus icon
        // below.
        furyValue.text = unit.Focus.ToString() + "/" + 100.ToString();

        experienceValue.text = unit.exp.ToString() + "/" + unit.nextLevelExp.ToString();

        glanceValue.text = unit.DeltaDodgeChance.ToString() + "%";
        critChanceValue.text = unit.DeltaCritChance.ToString() + "%";
        statusResValue.text = unit.DeltaRes.ToString() + "%";

        // Reset Status Effects
        for(int i = 0; i < statusEffectIcons.Length; i++)
        {
            statusEffectIcons[i].Hide();
        }
        // index counts icons already filled, so at most one focus icon goes first and start
        // effects follow in list order; with Focus 60 and two start effects, slots 0, 1 and 2 are
        // used.
        int index = 0;
        // 100 or more gives GreaterFocus, 50 up to below 100 gives Focus, and below 50 no focus
        // icon is shown.
        if(unit.Focus >= 100)
        {
            statusEffectIcons[index++].SetStatusEffect(new StatusEffect(StatusEffectType.GreaterFocus), OnStatusHovered, OnStatusHoverEnded);
        }
        else if(unit.Focus >= 50)
        {
            statusEffectIcons[index++].SetStatusEffect(new StatusEffect(StatusEffectType.Focus), OnStatusHovered, OnStatusHoverEnded);
        }
        
        for(int i = 0; i < unit.startEffects.Count; i++)
        {
            statusEffectIcons[index++].SetStatusEffect(new StatusEffect(unit.startEffects[i]), OnStatusHovered, OnStatusHoverEnded);
        }
    }

    /// <summary>
    /// Each icon receives these callbacks, which route the hovered effect's localized description
    /// to the screen-wide tooltip and hide it again.
    /// </summary>
    private void OnStatusHovered(StatusEffect statusEffect)
    {
        CustomizationScreen.Instance.ShowTip(statusEffect.LocalizedDescription);
    }

    private void OnStatusHoverEnded()
    {
        CustomizationScreen.Instance.HideTip();
    }
}
