/*
 * A selectable adventure entry. Setting Adventure fills the title, description and difficulty from
 * localized strings, marks the entry as completed or locked from player data and the adventure
 * itself, and disables it when locked. Visibility changes pass to every child widget, with the
 * completion and lock widgets shown only when their state applies. The lock texture is loaded in
 * Awake and unloaded in OnDestroy.
 */
using UnityEngine;
using System;

public class UIAdventureButton : UICheckButton
{
    public UISprite CompletionIcon;
    public UITexture LockTexture;
    public UILabel TitleLabel;
    public UILabel DescriptionLabel;
    public UILabel DifficultyLabel;

    public Color DisabledTitleColor;

    private MapDescription adventure;

    private bool bCompleted;

    private bool bLocked;

    private Color defaultTitleColor = Color.white;
    private Color defaultDescriptionColor = Color.white;
    private Color defaultDifficultyColor = Color.white;

    private enum Phases
    {
        DEFAULT,
        CURRENT_ADVENTURE
    }

    public override bool Visible
    {
        get
        {
            return base.Visible;
        }
        set
        {
            if (base.Visible != value)
            {
                base.Visible = value;
                CompletionIcon.Visible = bVisible && bCompleted;
                LockTexture.Visible = bVisible && bLocked;
                TitleLabel.Visible = bVisible;
                DescriptionLabel.Visible = bVisible;
                DifficultyLabel.Visible = bVisible;
                onVisibilityChange();
            }
        }
    }

    public MapDescription Adventure
    {
        get
        {
            return adventure;
        }
        set
        {
            adventure = value;
            // The adventure also becomes UserData; the value must not be null, since its ID is
            // read next.
            UserData = adventure;

            bCompleted = GlobalPlayerData.S.IsAdventureCompleted(adventure.ID);
            bLocked = adventure.IsLocked();

            string adventureID = MapIdentifiers.S.GetValue(adventure.ID);

            // Locked entries use the DEFAULT phase, all others CURRENT_ADVENTURE.
            Phase = (int)(bLocked ? Phases.DEFAULT : Phases.CURRENT_ADVENTURE);

            TitleLabel.text = Locale.Instance.Get("Adventures/" + adventureID + "/Title");
            // Turns literal backslash-n sequences from the string table into real line breaks.
            DescriptionLabel.text = Locale.Instance.Get("Adventures/" + adventureID + "/Description").Replace("\\n", "\n");
            DifficultyLabel.text = Locale.Instance.Get("Adventues/Difficulty/" + adventure.Difficulty.ToString());

            TitleLabel.color = bLocked ? DisabledTitleColor : defaultTitleColor;
            DescriptionLabel.color = bLocked ? DisabledTitleColor : defaultDescriptionColor;
            DifficultyLabel.color = bLocked ? DisabledTitleColor : defaultDifficultyColor;

            CompletionIcon.Visible = bCompleted;
            LockTexture.Visible = bLocked;

            IsDisabled = bLocked;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // The title color is set before the defaults are captured, so unlocked titles get
        // QuestTitleColor, while description and difficulty keep their own colors.
        TitleLabel.color = UIColors.Instance.QuestTitleColor;

        defaultTitleColor = TitleLabel.color;
        defaultDescriptionColor = DescriptionLabel.color;
        defaultDifficultyColor = DifficultyLabel.color;

        UI.LoadDynamicTexture(LockTexture, "/Tasks/lock");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        UITexturesManager.Unload(LockTexture);
    }
}
