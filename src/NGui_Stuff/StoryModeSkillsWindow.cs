/*
 * Shows the story-mode skills the player can still learn, in three groups (power, survival and
 * weapon), and lets the player spend skill points on them. Awake creates a fixed pool of item
 * controls for each group: four on primary maps, three elsewhere, with the layout widened for the
 * fourth column. Start fills the pools through fillSkillsList. After a successful purchase,
 * PurchaseSkill refills all three groups and flies the skill icon from the clicked item.
 * minSkillPrice is shared across every fill and decides which disclaimer is shown. Closing hands
 * the static OnClosed callback to the window manager and refreshes indicators on whichever host
 * screen exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoryModeSkillsWindow : UIWindow
{
    public UISprite Header;
    public UISprite Background;
    public UISprite Hilight;
    public UISprite PowerSkillsHeader;
    public UISprite SurvivalSkillsHeader;
    public UISprite WeaponSkillsHeader;
    public UISprite PowerSkillsBackground;
    public UISprite SurvivalSkillsBackground;
    public UISprite WeaponSkillsBackground;

    public UILabel HeaderLabel;
    public UILabel PointsLabel;
    public UILabel DisclaimerLabel;
    public UILabel PowerSkillsTitleLabel;
    public UILabel SurvivalSkillsTitleLabel;
    public UILabel WeaponSkillsTitleLabel;
    public UILabel NoPowerSkillsLabel;
    public UILabel NoSurvivalSkillsLabel;
    public UILabel NoWeaponSkillsLabel;

    public UICustomButton CloseButton;
    public UICustomButton OkButton;

    public UIControlsGroup PowerSkillsGroup;
    public UIControlsGroup SurvivalSkillsGroup;
    public UIControlsGroup WeaponSkillsGroup;

    public UIPanel AnimationPanel;
    public GameObject AnimatedShopItemPrefab;

    public GameObject SkillItemPrefab;

    /// <summary>
    /// Set from outside before closing. Close moves it to UIWindowsManager.OnAnimationsEnd and
    /// clears it, so it is used for one close only.
    /// </summary>
    public static System.Action OnClosed = null;

    private AnimatedShopItem animatedShopItem;
    private BoxCollider2D BoxCollision;

    /// <summary>
    /// NGUI color code, computed once in Awake and wrapped around the point count as "[code]N[-]".
    /// </summary>
    string hilightColor = string.Empty;
    /// <summary>
    /// -1 means no eligible skill has been seen yet. Otherwise it holds the lowest cost seen across
    /// all fillSkillsList calls since the window opened; it is only ever lowered, never reset.
    /// </summary>
    int minSkillPrice = -1;
    /// <summary>
    /// Pooled controls, created once in Awake and reused by every fill; slots without a skill are
    /// hidden rather than destroyed.
    /// </summary>
    List<UIPurgatorySkillItem> powerSkillsList = new List<UIPurgatorySkillItem>();
    List<UIPurgatorySkillItem> survivalSkillsList = new List<UIPurgatorySkillItem>();
    List<UIPurgatorySkillItem> weaponSkillsList = new List<UIPurgatorySkillItem>();

    protected override void Awake()
    {
        base.Awake();

        hilightColor = NGUIText.EncodeColor(UIColors.Instance.TaskKeyWordsHilightColor);

        // Stretch the highlight to the full UI root size and match the window's collider to it, so
        // the collider covers the whole screen area.
        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;

        BoxCollision = GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        HeaderLabel.text = Locale.Instance.Get("UI/StoryModeSkills/Header");
        
        CloseButton.onClickAction = onCloseButtonClick;
        OkButton.onClickAction = onCloseButtonClick;

        // The localized text's {0} receives the colored count, e.g. 5 points gives "[code]5[-]".
        // LateUpdate rebuilds the same text every frame.
        PointsLabel.text = string.Format(
            Locale.Instance.Get("UI/StoryModeSkills/AvailableSkillPoints"),
            "[" + hilightColor + "]" + GlobalPlayerData.S.SkillPoints + "[-]");

        DisclaimerLabel.text = Locale.Instance.Get("UI/StoryModeSkills/Disclaimer");

        PowerSkillsTitleLabel.text = Locale.Instance.Get("UI/Purgatory/PowerSkillsHeader");
        SurvivalSkillsTitleLabel.text = Locale.Instance.Get("UI/Purgatory/SurvivalSkillsHeader");
        WeaponSkillsTitleLabel.text = Locale.Instance.Get("UI/Purgatory/WeaponSkillsHeader");
        NoPowerSkillsLabel.text = Locale.Instance.Get("UI/Purgatory/NoPowerSkills");
        NoSurvivalSkillsLabel.text = Locale.Instance.Get("UI/Purgatory/NoSurvivalSkills");
        NoWeaponSkillsLabel.text = Locale.Instance.Get("UI/Purgatory/NoWeaponSkills");

        // Primary maps get four slots per group, all other map types three.
        int maxSkills = 3;
        if (Useful.GetCurrentMapType() == MapTypes.PRIMARY)
            maxSkills = 4;

        if (maxSkills == 4)
        {
            // One extra column is as wide as the item prefab's collider. For a width of 120,
            // deltaInt is 120 and deltaHalf is 60: the background and header grow by 120, the
            // close button moves right by 60, and each group moves left by 60.
            BoxCollider2D skillItemCollider = SkillItemPrefab.GetComponent<BoxCollider2D>();
            float lastWidth = skillItemCollider.size.x;
            float deltaHalf = Mathf.Round(lastWidth * 0.5f);
            int deltaInt = Mathf.RoundToInt(lastWidth);
            Background.width += deltaInt;
            Header.width += deltaInt;
            UI.RepositionX(CloseButton, CloseButton.CachedTransform.localPosition.x + deltaHalf);
            expandSkillGroup(PowerSkillsHeader, PowerSkillsBackground, PowerSkillsGroup, deltaInt, deltaHalf);
            expandSkillGroup(SurvivalSkillsHeader, SurvivalSkillsBackground, SurvivalSkillsGroup, deltaInt, deltaHalf);
            expandSkillGroup(WeaponSkillsHeader, WeaponSkillsBackground, WeaponSkillsGroup, deltaInt, deltaHalf);
        }

        // Every slot is created up front, whatever the number of eligible skills; fillSkillsList
        // hides the unused ones.
        for (int i = 0; i < maxSkills; i++)
        {
            UIPurgatorySkillItem powerSkillItem = UI.AddUIObject<UIPurgatorySkillItem>(PowerSkillsGroup.CachedGameObject, SkillItemPrefab);
            powerSkillsList.Add(powerSkillItem);
            UIPurgatorySkillItem survivalSkillItem = UI.AddUIObject<UIPurgatorySkillItem>(SurvivalSkillsGroup.CachedGameObject, SkillItemPrefab);
            survivalSkillsList.Add(survivalSkillItem);
            UIPurgatorySkillItem weaponSkillItem = UI.AddUIObject<UIPurgatorySkillItem>(WeaponSkillsGroup.CachedGameObject, SkillItemPrefab);
            weaponSkillsList.Add(weaponSkillItem);
        }

        // Lay out the children just added to each group.
        PowerSkillsGroup.Reposition();
        SurvivalSkillsGroup.Reposition();
        WeaponSkillsGroup.Reposition();
    }

    /// <summary>
    /// Widens one group's header and background by the full delta and shifts the group's transform
    /// left by half of it.
    /// </summary>
    void expandSkillGroup(UISprite header, UISprite background, UIControlsGroup controlsGroup, int widthDelta, float widthDeltaHalf)
    {
        header.width += widthDelta;
        background.width += widthDelta;
        Useful.RepositionX(controlsGroup.CachedTransform, controlsGroup.CachedTransform.localPosition.x - widthDeltaHalf, true);
    }
    
    /// <summary>
    /// Runs after Awake, so the pools already exist. Each fill rewrites the disclaimer, so the text
    /// left after the WEAPON call is the one shown.
    /// </summary>
    void Start()
    {
        OkButton.Text = Locale.Instance.Get("UI/Global/Ok");

        fillSkillsList(Skill.Groups.POWER);
        fillSkillsList(Skill.Groups.SURVIVAL);
        fillSkillsList(Skill.Groups.WEAPON);
    }

    /// <summary>
    /// Rebuilt every frame so the count follows changes to the player's skill points, such as those
    /// from purchases.
    /// </summary>
    void LateUpdate()
    {
        PointsLabel.text = string.Format(
            Locale.Instance.Get("UI/StoryModeSkills/AvailableSkillPoints"),
            "[" + hilightColor + "]" + GlobalPlayerData.S.SkillPoints + "[-]");
    }

    /// <summary>
    /// Walks PlayerSkills.S.SkillsList in order and keeps only skills that are in this group, not
    /// yet learned, not locked by level or prerequisite, and supported on the current map type.
    /// Kept skills go into the group's pooled controls in that order.
    /// </summary>
    void fillSkillsList(Skill.Groups skillGroup)
    {
        MapTypes mapType = Useful.GetCurrentMapType();
        List<UIPurgatorySkillItem> skillsList = null;
        switch (skillGroup)
        {
            case Skill.Groups.POWER:
                skillsList = powerSkillsList;
                break;
            case Skill.Groups.SURVIVAL:
                skillsList = survivalSkillsList;
                break;
            case Skill.Groups.WEAPON:
                skillsList = weaponSkillsList;
                break;
        }

        int index = 0;
        for (int i = 0; i < PlayerSkills.S.SkillsList.Count; i++)
        {
            Skill skill = PlayerSkills.S.SkillsList[i];
            if (skill.Group != skillGroup || GlobalPlayerData.S.IsSkillLearned(skill.ID) == true ||
                skill.IsLockedByPlayerLevel(GameClient.player) == true || skill.IsLockedByPrerequisiteSkill(GameClient.player) == true)
                continue;
            if (skill.SupportedMapTypes.Contains(mapType) == false)
                continue;

            // If there are more eligible skills than slots, the extras get no control. For
            // example, with 5 eligible skills on a 4-slot map, index stops at 4, but all 5 still
            // count toward minSkillPrice.
            UIPurgatorySkillItem skillItem = index < skillsList.Count ? skillsList[index] : null;
            if (skillItem != null)
            {
                skillItem.Visible = true;
                skillItem.CurrentSkill = skill;

                index++;
            }

            if (minSkillPrice == -1 || skill.SkillPointsCost < minSkillPrice)
                minSkillPrice = skill.SkillPointsCost;
        }

        // The "no skills" label appears only when no slot received a skill.
        switch (skillGroup)
        {
            case Skill.Groups.POWER:
                NoPowerSkillsLabel.Visible = index == 0;
                break;
            case Skill.Groups.SURVIVAL:
                NoSurvivalSkillsLabel.Visible = index == 0;
                break;
            case Skill.Groups.WEAPON:
                NoWeaponSkillsLabel.Visible = index == 0;
                break;
        }

        // Hide slots left over from an earlier fill. For example, if a purchase drops the eligible
        // count from 3 to 2, slot 2 is hidden.
        for (; index < skillsList.Count; index++)
        {
            skillsList[index].Visible = false;
        }

        // With minSkillPrice 3 and 2 points, the red deficiency text is shown. A value of -1 keeps
        // the normal white disclaimer.
        bool notEnoughPoints = minSkillPrice != -1 && GlobalPlayerData.S.SkillPoints < minSkillPrice;
        DisclaimerLabel.text = Locale.Instance.Get(notEnoughPoints ? "UI/StoryModeSkills/PointsDefficiencyDisclaimer" : "UI/StoryModeSkills/Disclaimer");
        DisclaimerLabel.color = notEnoughPoints ? Color.red : Color.white;
    }

    /// <summary>
    /// If the player is short of points, only an OK message box is shown and nothing changes.
    /// Otherwise the skill is learned, the lists are refilled and the purchase animation plays.
    /// </summary>
    public void PurchaseSkill(UIPurgatorySkillItem control, Skill skill)
    {
        if (GlobalPlayerData.S.SkillPoints < skill.SkillPointsCost)
        {
            UIMessageBox.Show(new UIMessageBoxSettings()
            {
                Mode = UIMessageBox.Modes.OK,
                Message = Locale.Instance.Get("UI/Purgatory/NotEnoughSkillPoints"),
                LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
            });
        }
        else
        {
            GameClient.player.LearnSkill(skill);

            // Refill after learning, so the learned skill drops out and every other skill is
            // checked against the filters again.
            fillSkillsList(Skill.Groups.POWER);
            fillSkillsList(Skill.Groups.SURVIVAL);
            fillSkillsList(Skill.Groups.WEAPON);

            // Summing localPosition from the item's AnimationStartPoint up to this window's
            // transform gives its position in the window's space; parent scale and rotation are
            // ignored. For example, a point at (10,5) inside an item at (100,-40) inside a group
            // at (-60,0) gives (50,-35).
            Vector2 purchaseStartPosition = Vector2.zero;
            Transform scanner = control.AnimationStartPoint;
            while (scanner != CachedTransform)
            {
                purchaseStartPosition.x += scanner.localPosition.x;
                purchaseStartPosition.y += scanner.localPosition.y;

                scanner = scanner.parent;
            }

            startPurchaseAnimation(purchaseStartPosition, skill);
        }
    }

    /// <summary>
    /// A single animated item is created on first use and reused afterwards. StopAnimation cancels
    /// any run still in progress before the new one starts.
    /// </summary>
    void startPurchaseAnimation(Vector2 pos, Skill skill)
    {
        if (animatedShopItem == null)
            animatedShopItem = UI.AddUIObject<AnimatedShopItem>(AnimationPanel.cachedGameObject, AnimatedShopItemPrefab);
        animatedShopItem.StopAnimation();

        // An empty IconName skips the load, so the texture keeps whatever it showed before.
        if (skill.IconName != string.Empty)
            UI.LoadDynamicTexture(animatedShopItem.DynamicTexture, "/Skills/" + skill.IconName);

        Useful.RepositionXY(animatedShopItem.CachedTransform, pos.x, pos.y);
        // Half the screen height in logical units; for example, a height of 1080 with a multiplier
        // of 1 gives 540.
        float right = Screen.height / 2.0f / UIRoot.LogicalMultiplier;
        animatedShopItem.SetVirtualCurrencyCost(IAPContainer.CurrencyTypes.SKILL_POINTS, skill.SkillPointsCost);
        animatedShopItem.StartAnimation(pos.y, right, 0.0f);
    }

    protected override void onScreenResize()
    {
        // Re-stretch the highlight and collider to the new root size before the base handler runs.
        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;

        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        base.onScreenResize();
    }

    private void onCloseButtonClick(UICustomButton button)
    {
        Close(AnimationTypes.FADE_AND_SCALE);
    }

    /// <summary>
    /// Hands off OnClosed, then refreshes indicators on IngameMenuController when it exists, and
    /// otherwise on SurvivalWindow.
    /// </summary>
    public override void Close(AnimationTypes animationType)
    {
        if (OnClosed != null)
        {
            UIWindowsManager.OnAnimationsEnd = OnClosed;
            OnClosed = null;
        }

        if (IngameMenuController.Instance != null)
            IngameMenuController.Instance.RefreshIndicators();
        else if (SurvivalWindow.Instance != null)
            SurvivalWindow.Instance.RefreshSkillsIndicator();

        base.Close(animationType);
    }
}
