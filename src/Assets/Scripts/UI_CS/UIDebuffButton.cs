/*
 * A button that shows one buff or debuff: its icon, a stack count, and a background phase marking
 * it as buff, debuff or special. It can also show a custom texture, such as the clicker indicator.
 * Assigning Debuff selects the icon from its type and subtype, and Count updates the text and
 * phase. Clicking collects every matching active debuff on the player, aggregates slowdown
 * multipliers and remaining durations, and opens either a detailed DebuffDescriptionWindow or a
 * plain OK message box. The choice depends on the debuff type.
 */
using System;
using Debuffs;
using UnityEngine;

public class UIDebuffButton : UICustomButton
{
    [NonSerialized]
    public float ClickerSoundStartTime;
    [NonSerialized]
    public float ClickerSoundPeriod;
    private Debuffs.BaseDebuff debuff = null;
    private Transform mobController;
    private int count = 0;

    /// <summary>
    /// Values are used as the button's Phase index for its background.
    /// </summary>
    private enum DebuffBackgroundType
    {
        BUFF = 0,
        DEBUFF = 1,
        SPECIAL = 2
    }

    public BaseDebuff Debuff
    {
        get
        {
            return debuff;
        }

        // A non-null debuff sets the icon. Clearing it to null leaves the previous icon in place.
        set
        {
            if (debuff != value)
            {
                debuff = value;
                if (debuff != null)
                {
                    DynamicIcon = GetDebuffIconName(debuff);
                }
            }
        }
    }

    public Transform MobController
    {
        get
        {
            return mobController;
        }

        // Any non-null controller switches the button to the special background with the clicker
        // texture, overriding a debuff icon set earlier.
        set
        {
            if (mobController != value)
            {
                mobController = value;
                if (mobController != null)
                {
                    SetCustomTexture("ClickerIndicator");
                }
            }
        }
    }

    public int Count
    {
        get
        {
            return this.count;
        }

        // The number is shown only for stacks above 1. The background phase is re-evaluated only
        // here, so a debuff whose multiplier changes without a Count change keeps its old phase.
        set
        {
            if (count != value)
            {
                count = value;
                this.Text = (count > 1 ? count.ToString() : string.Empty);

                if (debuff != null)
                {
                    float currentBuffMultiplier = debuff.GetCurrentMult();
                    bool bBuffApplied = false;
                    // For these four types a multiplier below 1 counts as a buff; for all others
                    // it must exceed 1. Exactly 1 always gives the DEBUFF background.
                    switch (debuff.type)
                    {
                        case DebuffType.SILENCER:
                        case DebuffType.FULLRESISTANCE:
                        case DebuffType.INVISIBILITY:
                        case DebuffType.RESISTANCE:
                            bBuffApplied = (currentBuffMultiplier < 1.0f);
                            break;
                        default:
                            bBuffApplied = (currentBuffMultiplier > 1.0f);
                            break;
                    }
                    Phase = bBuffApplied ? (int)DebuffBackgroundType.BUFF : (int)DebuffBackgroundType.DEBUFF;
                }
            }
        }
    }

    /// <summary>
    /// A debuff is supported when an icon name exists for it. Unmapped types and subtypes give an
    /// empty name.
    /// </summary>
    public static bool IsDebuffSupported(BaseDebuff debuff)
    {
        string debuffIconName = GetDebuffIconName(debuff);
        return debuffIconName.Length > 0;
    }

    /// <summary>
    /// Non-buffs are first matched on BLEED and damage subtype. If that gives nothing, the second
    /// switch maps by type regardless of isBuff. So a BLEED buff, or a DAMAGE debuff with an
    /// unlisted damage type, ends with an empty name.
    /// </summary>
    private static string GetDebuffIconName(BaseDebuff debuff)
    {
        string iconDir = string.Empty;

        if (!debuff.isBuff)
        {
            switch (debuff.type)
            {
                case DebuffType.BLEED:
                    iconDir = "BLEED";
                    break;

                case DebuffType.DAMAGE:
                    PeriodicDamageDebuff damageDebuff = debuff as PeriodicDamageDebuff;
                    if (damageDebuff != null)
                    {
                        switch (damageDebuff.damageType)
                        {
                            case DamageType.BIO:
                                iconDir = "BioDamageDebuff";
                                break;

                            case DamageType.CHEMICAL:
                                iconDir = "PoisonDebuff";
                                break;

                            case DamageType.ELECTRIC:
                                iconDir = "ElectricalDamageDebuff";
                                break;

                            case DamageType.TERMAL:
                                iconDir = "FireDamageDebuff";
                                break;
                        }
                    }
                    break;
            }
        }

        if (iconDir.Length == 0)
        {
            switch (debuff.type)
            {
                case DebuffType.CRAFTSPEED:
                    iconDir = "CRAFTSPEED";
                    break;

                case DebuffType.FULLRESISTANCE:
                    iconDir = "FULLRESISTANCE";
                    break;

                case DebuffType.INVISIBILITY:
                    iconDir = "INVISIBILITY";
                    break;

                case DebuffType.MELEEDAMAGE:
                    iconDir = "MELEEDAMAGE";
                    break;

                case DebuffType.MORALE:
                    iconDir = "MindDamageDebuff";
                    break;

                case DebuffType.PERIODICHEAL:
                    iconDir = "PERIODICHEAL";
                    break;

                case DebuffType.PREVENTER:
                    iconDir = "PREVENTER";
                    break;

                case DebuffType.RESISTANCE:
                    // Only a ResistanceDownDebuff with one of the six listed resistance types gets
                    // an icon.
                    ResistanceDownDebuff downDebuff = debuff as ResistanceDownDebuff;
                    if (downDebuff != null)
                    {
                        switch (downDebuff.ResistType)
                        {
                            case DamageType.BIO:
                                iconDir = "BioResistanceDebuff";
                                break;

                            case DamageType.CHEMICAL:
                                iconDir = "ChemicalResistanceDebuff";
                                break;

                            case DamageType.ELECTRIC:
                                iconDir = "ElectricResistanceDebuff";
                                break;

                            case DamageType.PHYSICAL:
                                iconDir = "PhysicalResistanceDebuff";
                                break;

                            case DamageType.RADIATION:
                                iconDir = "VirusResistanceDebuff";
                                break;

                            case DamageType.TERMAL:
                                iconDir = "ThermalResistanceDebuff";
                                break;
                        }
                    }
                    break;

                case DebuffType.SILENCER:
                    iconDir = "SILENCER";
                    break;

                case DebuffType.SLOWDOWN:
                    iconDir = "SLOWDOWN";
                    break;

                case DebuffType.STAMINADOWN:
                    iconDir = "STAMINADOWN";
                    break;

                case DebuffType.STRENGTHDOWN:
                    iconDir = "STRENGTHDOWN";
                    break;

                case DebuffType.VITALITYDOWN:
                    iconDir = "VITALITYDOWN";
                    break;

                case DebuffType.WEAPONDURABILITY:
                    iconDir = "WEAPONDURABILITY";
                    break;
            }
        }

        return iconDir;
    }

    /// <summary>
    /// Special background with an arbitrary icon from the Debuffs subfolder; used for the clicker
    /// indicator.
    /// </summary>
    public void SetCustomTexture(string textureName)
    {
        this.Phase = (int)DebuffBackgroundType.SPECIAL;
        this.DynamicIcon = textureName;
    }

    /// <summary>
    /// Same as SetCustomTexture, but on the buff background.
    /// </summary>
    public void SetCustomBuffTexture(string textureName)
    {
        this.Phase = (int)DebuffBackgroundType.BUFF;
        this.DynamicIcon = textureName;
    }

    /// <summary>
    /// Every click opens the description, icons are loaded from the Debuffs subfolder, and the text
    /// starts empty until Count sets it.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        this.onClickAction = (UICustomButton button)=>{ showBuffDescription(); };
        this.DynamicIconSubFolder = "Debuffs";
        this.Text = string.Empty;
    }

    /// <summary>
    /// Builds the description text and values, then shows them. With no debuff and no controller it
    /// shows the virus protection text.
    /// </summary>
    private void showBuffDescription()
    {
        string localeDir = debuff != null ? "UI/Debuffs/" : string.Empty;
        string descriptionLocale = debuff != null ? debuff.type.ToString() : string.Empty;
        string specialDebuffDescription = string.Empty;
        float aggregatedSlowdownBuff = -1.0f;
        float aggregatedSlowdownDebuff = -1.0f;
        float aggregatedBuffDurationTTL = -1.0f;
        float aggregatedDebuffDurationTTL = -1.0f;
        bool bAzoimDebuff = false;

        if (debuff != null)
        {
            // Gathers all of the player's active, visible debuffs of the same type and type code,
            // so stacked copies are summarised together.
            for (int i = 0; i < GameClient.player.PlayerData.myDebuffsController.DebuffsList.size; i++)
            {
                BaseDebuff currentDebuff = GameClient.player.PlayerData.myDebuffsController.DebuffsList[i];
                if (currentDebuff.isActive && !currentDebuff.IsHidden && currentDebuff.type == debuff.type && currentDebuff.GetTypeCode() == debuff.GetTypeCode())
                {
                    // Multipliers are combined by product, with buffs and debuffs kept apart, e.g.
                    // 0.8 and 0.5 give 0.4; -1 means none was found.
                    SlowdownDebuff slowdownDebuff = currentDebuff as SlowdownDebuff;
                    if (slowdownDebuff != null)
                    {
                        if (slowdownDebuff.isBuff)
                        {
                            if (aggregatedSlowdownBuff == -1.0f)
                            {
                                aggregatedSlowdownBuff = slowdownDebuff.SlowMultiplicator;
                            }
                            else
                            {
                                aggregatedSlowdownBuff *= slowdownDebuff.SlowMultiplicator;
                            }
                        }
                        else
                        {
                            if (aggregatedSlowdownDebuff == -1.0f)
                            {
                                aggregatedSlowdownDebuff = slowdownDebuff.SlowMultiplicator;
                            }
                            else
                            {
                                aggregatedSlowdownDebuff *= slowdownDebuff.SlowMultiplicator;
                            }
                        }
                    }

                    // Keeps the longest remaining TTL separately for buffs and debuffs. Permanent
                    // effects are skipped, so -1 stays when all are permanent.
                    TimeDependentDebuff timedDebuff = currentDebuff as TimeDependentDebuff;
                    if (timedDebuff != null && !timedDebuff.LastingForever)
                    {
                        if (timedDebuff.isBuff && timedDebuff.TTL > aggregatedBuffDurationTTL)
                        {
                            aggregatedBuffDurationTTL = timedDebuff.TTL;
                        }
                        else if (!timedDebuff.isBuff && timedDebuff.TTL > aggregatedDebuffDurationTTL)
                        {
                            aggregatedDebuffDurationTTL = timedDebuff.TTL;
                        }
                    }
                }
            }
        }

        // Damage debuffs use a locale key per damage type under UI/Debuffs/Damage/.
        if (debuff != null && debuff.type == DebuffType.DAMAGE)
        {
            PeriodicDamageDebuff damageDebuff = debuff as PeriodicDamageDebuff;
            if (damageDebuff != null)
            {
                descriptionLocale = "Damage/" + damageDebuff.damageType;
            }
        }
        else if (debuff != null && debuff.type == DebuffType.PREVENTER)
        {
            // Lists the localized names of every cancelled type after the "Prevents" text,
            // separated by commas.
            EffectPreventer preventerDebuff = debuff as EffectPreventer;
            if (preventerDebuff != null)
            {
                specialDebuffDescription = Locale.Instance.Get("UI/Characteristics/Debuffs/Prevents") + " ";
                for (int i = 0; i < preventerDebuff.CancelType.Count; ++i)
                {
                    if (i > 0)
                    {
                        specialDebuffDescription += ", ";
                    }
                    specialDebuffDescription += Locale.Instance.Get("UI/Characteristics/Debuffs/" + DebuffIdentifiers.S.IdentifiersMap[preventerDebuff.CancelType[i]]);
                }
            }
        }
        else if (debuff != null && debuff.type == DebuffType.RESISTANCE)
        {
            // Composes the text from a noun, the short name of the resisted damage type, and a
            // damage suffix.
            ResistanceDownDebuff resistanceDebuff = debuff as ResistanceDownDebuff;
            string resistionType = "UI/Characteristics/Debuffs/" + resistanceDebuff.ResistType + "ResistanceShort";
            specialDebuffDescription = Locale.Instance.Get("UI/Characteristics/Debuffs/RESISTANCENoun") + " " + Locale.Instance.Get(resistionType) + " ";
            specialDebuffDescription += Locale.Instance.Get("UI/ResistanceDebuff/Damage");
        }
        else if (this.mobController != null)
        {
            // Reached only when the debuff is not DAMAGE, PREVENTER or RESISTANCE; the description
            // then comes from the clicker notification key.
            localeDir = "UI/ClickerNotificatorDescription";
        }
        else if (debuff == null)
        {
            // The button without debuff or controller stands for virus protection and always ends
            // in the message box, because the window path needs a debuff.
            specialDebuffDescription = Locale.Instance.Get("UI/VirusProtectionDescription");
            bAzoimDebuff = true;
        }

        // Debuffs that are not in the five listed types get the detailed window; everything else
        // gets a text-only message box.
        if (debuff != null && !isProblematicDebuff(debuff))
        {
            int slowdownBuffPercents = aggregatedSlowdownBuff != -1.0f ? UI.ConvertDebuffMultiplier(aggregatedSlowdownBuff) : -1;
            int slowdownDebuffPercents = aggregatedSlowdownDebuff != -1.0f ? UI.ConvertDebuffMultiplier(aggregatedSlowdownDebuff) : -1;
            // int.MinValue marks a debuff that reports no multiplier (-1).
            int cumulativeInteger = debuff != null && debuff.GetCurrentMult() != -1.0f ? UI.ConvertDebuffMultiplier(debuff.GetCurrentMult()) : int.MinValue;
            if (debuff != null)
            {
                switch(debuff.type)
                {
                    case DebuffType.PERIODICHEAL:
                    case DebuffType.DAMAGE:
                        cumulativeInteger = Mathf.RoundToInt(FPSPlayer.Instance.hitPoints);
                        break;

                    case DebuffType.MORALE:
                        cumulativeInteger = Mathf.RoundToInt(GameClient.player.PlayerData.Morale);
                        break;

                    // Mirrors the inverted buff rule in Count by flipping signs while keeping -1
                    // markers. In C#'s default unchecked arithmetic, negating int.MinValue leaves
                    // it unchanged.
                    case DebuffType.SILENCER:
                    case DebuffType.FULLRESISTANCE:
                    case DebuffType.INVISIBILITY:
                    case DebuffType.RESISTANCE:
                        if(slowdownBuffPercents != -1)
                        {
                            slowdownBuffPercents *= -1;
                        }
                        if(slowdownDebuffPercents != -1)
                        {
                            slowdownDebuffPercents *= -1;
                        }
                        cumulativeInteger *= -1;
                        break;
                }
            }
            else if(bAzoimDebuff)
            {
                cumulativeInteger = Mathf.RoundToInt((1.0f - GameClient.player.PlayerData.RadiationModificator) * 100.0f);
            }
            // The window reads these static fields, so they must all be set before OpenWindow is
            // called.
            DebuffDescriptionWindow.DebuffTextureName = debuff != null ? GetDebuffIconName(debuff) : DynamicIcon;
            DebuffDescriptionWindow.DebuffDescription = (specialDebuffDescription.Length > 0 ? specialDebuffDescription : Locale.Instance.Get(localeDir + descriptionLocale)) + ":";
            DebuffDescriptionWindow.BuffValue = slowdownBuffPercents;
            DebuffDescriptionWindow.DebuffValue = slowdownDebuffPercents;
            DebuffDescriptionWindow.BuffDuration = aggregatedBuffDurationTTL;
            DebuffDescriptionWindow.DebuffDuration = aggregatedDebuffDurationTTL;
            DebuffDescriptionWindow.CumulativeValue = cumulativeInteger;
            UIWindowsManager.OpenWindow<DebuffDescriptionWindow>(UIWindow.AnimationTypes.TOP);
        }
        else
        {
            // Shows only the text with a single localized OK button; no values or durations are
            // passed.
            UIMessageBoxSettings settings = new UIMessageBoxSettings();
            settings.Mode = UIMessageBox.Modes.OK;
            settings.Message = specialDebuffDescription.Length > 0 ? specialDebuffDescription : Locale.Instance.Get(localeDir + descriptionLocale);
            settings.LeftButtonText = Locale.Instance.Get("UI/Global/Ok");
            UIMessageBox.Show(settings);
        }
    }

    /// <summary>
    /// These five types are routed to the message box in showBuffDescription instead of the
    /// description window.
    /// </summary>
    private bool isProblematicDebuff(Debuffs.BaseDebuff debuff)
    {

        switch (debuff.type)
        {
            case Debuffs.DebuffType.BLEED:
            case Debuffs.DebuffType.DAMAGE:
            case Debuffs.DebuffType.MORALE:
            case Debuffs.DebuffType.PERIODICHEAL:
            case Debuffs.DebuffType.PREVENTER:
                return true;
        }

        return false;
    }
}
