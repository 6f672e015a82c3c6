/*
 * A craft shortcut button that either tracks a recipe being crafted or built, with a progress bar
 * and remaining time, or acts as a special build, cancel, upgrade or puddle item button. SetData
 * and SetCustomData configure it. LateUpdate then refreshes the special state each frame, or
 * re-reads recipe progress every 0.1 s and clears the shortcut when its conditions lapse. With no
 * AlternativeOwner it belongs to the HUD, which hides, repositions and animates it and shows a hot
 * key; with an owner it shows the item title and a right click opens recipe information.
 */
using System;
using UnityEngine;

public class UICraftShortcutButton : UICustomButton
{
	/// <summary>
	/// Phase values; DEFAULT also serves as the index passed to GetLabel for the main label.
	/// </summary>
	private enum Phases
	{
		DEFAULT = 0,
		CAN_BUILD = 1,
		CAN_NOT_BUILD = 2
    }

	public enum SpecialTypes
	{
		NONE = 0,
		BUILD_CANCEL_BUTTON = 1,
		BUILD_BUTTON = 2,
        PUDDLE_SHORTCUT = 3,
		UPGRADE_BUTTON = 4
	}

	public UICustomProgressBar ProgressBar;
    public UILabel HotKeyLabel;
	public Vector2 AnimationStartPosition = Vector2.zero;
    public InteractionWindow AlternativeOwner;
    
	public RecipeData CurrentRecipe;
	public Item CurrentItem;

	public bool AllowVanishing;

	public CustomInterpolator Interpolator;
	
	private float nextRefreshTime;
	/// <summary>
	/// Time from which the shortcut may vanish; 0 means no vanishing is scheduled.
	/// </summary>
	private float vanishingTime;
	/// <summary>
	/// True while a craft or construction is running; it keeps the progress bar up and blocks
	/// vanishing.
	/// </summary>
	private bool bShowProgressBar;
	public SpecialTypes SpecialType;

	public override bool Visible
	{
		get
		{
			return base.Visible;
		}

		set
		{
			// The progress bar and hot key label show only while the button does; the hot key
			// label also needs no progress bar and no alternative owner.
			if (base.Visible != value)
			{
                base.Visible = value;
				ProgressBar.Visible = value && bShowProgressBar;
                HotKeyLabel.Visible = value && !ProgressBar.Visible && (AlternativeOwner == null);

				onVisibilityChange();
            }
        }
	}

	/// <summary>
	/// Determines whether this instance is vanishing allowed.
	/// </summary>
	/// <value><c>true</c> if this instance is vanishing allowed; otherwise, <c>false</c>.</value>
	public bool IsVanishingAllowed
	{
		set
		{
            // Setting true makes the shortcut eligible to vanish from now on; false cancels it.
            vanishingTime = value ? Time.time : 0.0f;
		}
	}

	public float VanishingTime
	{
		get
		{
			return vanishingTime;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		this.Text = string.Empty;

        DynamicIconSubFolder = "Items";

		bool bIsPhoneResolution = false;
		// Only the return value decides whether labels 1 and 2 and the progress bar are shrunk.
		if (Useful.IsPhoneResolution(out bIsPhoneResolution))
		{
			// Small sizes optimization for phones.
			this.GetLabel(1).fontSize = 20;
			this.GetLabel(2).fontSize = 20;
			this.ProgressBar.Bar.height = 20;
		}
	}

    private void Start()
    {
        // Update shortcuts only if we are not in the alternative mode.
        if (AlternativeOwner == null)
        {
            HotKeyLabel.text = UI.LocalizeHotKey(GlobalPlayerData.S.HotKeySettings.UseCurrentShortcut.Code);
        }
        else
        {
            HotKeyLabel.Visible = false;
        }
    }

    private void LateUpdate()
    {
        // Update shortcuts only if we are not in the alternative mode.
        if (AlternativeOwner == null)
        {
            // Re-evaluated every frame, so the hot key hides while the progress bar is up and
            // follows changes to the hot key setting.
            HotKeyLabel.Visible = Visible && !ProgressBar.Visible;
            if (HotKeyLabel.Visible)
            {
                HotKeyLabel.text = UI.LocalizeHotKey(GlobalPlayerData.S.HotKeySettings.UseCurrentShortcut.Code);
            }
        }
        
		if (SpecialType != SpecialTypes.NONE)
        {
            refreshSpecialButtonState();
        }
        else
        {
            if ((CurrentRecipe == null) || (Interpolator != null))
            {
                return;
            }

            // Throttles refresh to about ten times per second.
            if (Time.time >= nextRefreshTime)
            {
                refresh();
            }

            bool bEnoughCollectibles = false;
            if (bShowProgressBar == false)
            {
                // An expired timer alone does not clear the shortcut. One of three things must
                // also hold: AllowVanishing is set, the player lacks the collectibles, or the
                // player is away from the required construction. The checks short-circuit in that
                // order.
                if (vanishingTime > 0.0f &&
                    Time.time >= vanishingTime &&
                    (AllowVanishing == true ||
                     GameClient.player.DoesPlayerHaveEnoughCollectiblesForPurchase(CurrentItem, CurrentRecipe, out bEnoughCollectibles) == false ||
                     GameClient.player.IsPlayerNearRequiredConstruction(CurrentRecipe) == false))
                {
                    // Only HUD shortcuts with AllowVanishing play the vanishing animation; the
                    // rest are just cleared.
                    if (AllowVanishing == true && AlternativeOwner == null)
                    {
                        HUD.Instance.StartVanishingCraftShortcutAnimation(this);
                    }

                    // Clearing with null data hides the button; for HUD shortcuts it also hands
                    // the button back to the HUD and re-lays out the group.
                    this.SetData(null, null, 0.0f);
                }
            }

            // Hide shortcuts related to the completed research quests
            if (CurrentRecipe != null && CurrentRecipe.InteractionType == RecipeData.InteractionTypes.RESEARCH)
            {
                // A research shortcut is cleared as soon as any linked quest task is no longer
                // active.
                for (int i = 0; i < CurrentRecipe.LinkedQuestIDs.Count; i++)
                {
                    int questID = CurrentRecipe.LinkedQuestIDs[i];
					if (!GameClient.player.tasksManager.IsQuestTaskActive(questID))
                    {
                        this.SetData(null, null, 0.0f);
                        break;
                    }
                }
            }
            else if (CurrentRecipe != null && CurrentRecipe.IsHidden && !bShowProgressBar)
            {
                this.SetData(null, null, 0.0f);
            }
        }
    }

	/// <summary>
	/// Called when [click].
	/// </summary>
	public override void onClick()
	{
        // Non-left clicks never reach the base handler. A right click on an enabled, clickable
        // alternative-mode recipe or puddle button opens the item information window, forced to
        // this recipe.
        if (UICamera.currentKey != KeyCode.Mouse0)
        {
            if (AlternativeOwner != null)
            {
                if (SpecialType == SpecialTypes.NONE || SpecialType == SpecialTypes.PUDDLE_SHORTCUT)
                {
                    if (UICamera.currentKey == KeyCode.Mouse1 && IsClickable && IsDisabled == false)
                    {
                        ItemInfoWindow.CurrentItemRecipe = CurrentRecipe;
                        ItemInfoWindow.IsRecipeUnavailable = false;
                        ItemInfoWindow.ForceRecipe = true;
                        UI.ShowItemInformationWindow(CurrentItem);
                    }
                }
            }

            return;
        }

		base.onClick();
	}

	/// <summary>
	/// Switches the button to a special role. craftTime feeds the remaining-time overlay of build
	/// and upgrade buttons, and item must be non-null for PUDDLE_SHORTCUT.
	/// </summary>
	public void SetCustomData(SpecialTypes specialType, float craftTime, Item item = null, Item resultingItem = null)
	{
		SpecialType = specialType;

		DynamicIconSubFolder = "HUD";

		switch (specialType)
		{
			case SpecialTypes.BUILD_BUTTON:
				refreshSpecialButtonState();
				DynamicIcon = "buildIcon";
				this.Text = Locale.Instance.Get("UI/Construction/Build");
				this.OverlayText = string.Empty;
				this.SecondaryOverlayText = DayController.RSecondsToString(craftTime);
				break;
				
			case SpecialTypes.BUILD_CANCEL_BUTTON:
				// Cancel is never greyed out: it uses phase DEFAULT with a white label.
				this.Phase = (int)Phases.DEFAULT;
				this.GetLabel((int)Phases.DEFAULT).color = Color.white;
				DynamicIcon = "cancelBuildIcon";
				this.Text = Locale.Instance.Get("UI/Global/Cancel");
				this.OverlayText = string.Empty;
				this.SecondaryOverlayText = string.Empty;
				break;

            case SpecialTypes.UPGRADE_BUTTON:
                refreshSpecialButtonState();
                DynamicIcon = "buildIcon";
                this.Text = Locale.Instance.Get("UI/Construction/Upgrade");
                this.OverlayText = string.Empty;
                this.SecondaryOverlayText = DayController.RSecondsToString(craftTime);
                break;

            case SpecialTypes.PUDDLE_SHORTCUT:

                this.CurrentItem = item;

                this.Phase = (int)Phases.DEFAULT;
                this.GetLabel((int)Phases.DEFAULT).color = Color.white;
                DynamicIconSubFolder = "Items";
                DynamicIcon = item.IconName;
                this.Text = item.Title;
                this.OverlayText = string.Empty;
                this.SecondaryOverlayText = string.Empty;
                break;
		}

		// Special buttons never show progress. Visible is set afterwards so that, when it changes,
		// the setter sees the bar hidden and can show the hot key.
		this.ProgressBar.Visible = false;
		this.Visible = true;
	}

	/// <summary>
	/// Assigns a recipe shortcut, or clears it when recipe or item is null. visibilityTime is the
	/// delay before the shortcut may vanish. HUD shortcuts re-lay out the HUD group afterwards
	/// either way.
	/// </summary>
	public void SetData(RecipeData recipe, Item item, float visibilityTime)
	{
        SpecialType = SpecialTypes.NONE;

        DynamicIconSubFolder = "Items";

		// Each assignment resets AllowVanishing, so it must be set again after SetData when
		// wanted.
		AllowVanishing = false;
		
		CurrentRecipe = recipe;
		CurrentItem = item;

		if ((recipe == null) || (item == null))
		{
			// Hide the shortcut.
			bShowProgressBar = false;
			this.Visible = false;
			vanishingTime = 0.0f;

            if (AlternativeOwner == null)
            {
			    HUD.Instance.HideCraftShortcutButton(this);
            }
		}
		else
		{
            this.Phase = (int)Phases.DEFAULT;

			DynamicIcon = item.IconName;

			var mainLabel = this.GetLabel((int)Phases.DEFAULT);
            Color mainLabelColor = Color.white;
            if (AlternativeOwner == null)
            {
                // HUD shortcuts get a half-transparent main label; alternative-mode buttons keep
                // it opaque.
                mainLabelColor.a = 0.5f;
            }
			mainLabel.color = mainLabelColor;

			// refresh fills the texts and progress bar first, so the Visible setter below sees the
			// current progress bar state.
			refresh();

			this.Visible = true;

			// Example: visibilityTime 5 at time 100 lets LateUpdate clear the shortcut from 105
			// on, subject to its other conditions.
			vanishingTime = Time.time + visibilityTime;
		}

        if (AlternativeOwner == null)
        {
            HUD.Instance.CraftShortcutsGroup.Reposition(true);
        }
	}

    void refreshSpecialButtonState()
    {
		if (SpecialType == UICraftShortcutButton.SpecialTypes.BUILD_BUTTON)
        {
            // Build state comes from the HUD or from the alternative owner; upgrade buttons below
            // can only be enabled on the HUD.
            bool bEnabled = AlternativeOwner == null ? HUD.Instance.CanCurrentConstructionBeBuilt : AlternativeOwner.CanCurrentConstructionBeBuilt;

            // Update background image and colors.
            this.Phase = bEnabled ? (int)Phases.CAN_BUILD : (int)Phases.CAN_NOT_BUILD;
            
			var mainLabel = this.GetLabel((int)Phases.DEFAULT);
            mainLabel.color = bEnabled ? Color.green : Color.red;
        }
	    else if (SpecialType == UICraftShortcutButton.SpecialTypes.UPGRADE_BUTTON)
        {
            bool bEnabled = AlternativeOwner == null && HUD.Instance.CanCurrentFenceBeUpgraded;

            // Update background image and colors.
            this.Phase = bEnabled ? (int)Phases.CAN_BUILD : (int)Phases.CAN_NOT_BUILD;
            
			var mainLabel = this.GetLabel((int)Phases.DEFAULT);
            mainLabel.color = bEnabled ? Color.green : Color.red;
        }
    }

    /// <summary>
    /// Computes remaining time and progress bar state for the current recipe, then schedules the
    /// next refresh 0.1 s ahead. CurrentRecipe and CurrentItem must both be set.
    /// </summary>
    void refresh()
	{
		float ttl = 0;

		if (CurrentRecipe.Type == RecipeData.Types.CONSTRUCTION)
		{
			// Find all construction placeholders.
			bool bFoundConstruction = false;
			// Sums TTL over every unpaused construction of this recipe still in progress, so
			// parallel builds show their combined remaining time.
			for (int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++)
			{
				ConstructionPlaceholder constructionPlaceholder = ConstructionPlaceholderTrigger.AllPlaceholders[i].Placeholder;
				if (constructionPlaceholder.IsConstructionInProgress() &&
				    constructionPlaceholder.RecipeID == CurrentRecipe.ID &&
				    constructionPlaceholder.IsCraftPaused == false)
				{
					bFoundConstruction = true;
					ttl += constructionPlaceholder.TTL;
				}
			}
			
			if (bFoundConstruction == true)
			{
				showProgress(ttl);
			}
			else
			{
				this.Text = CurrentItem.Title;
				this.OverlayText = string.Empty;
				this.SecondaryOverlayText = string.Empty;
			}

			bShowProgressBar = bFoundConstruction;
			
			ProgressBar.Visible = bShowProgressBar;
		}
		else
		{
            BetterList<CraftedItemData> items = null;

            // No crafted entries for this recipe means nothing is being crafted, so the button
            // shows the title (alternative mode only) and the amount instead of progress.
            if (GameClient.player.CraftedItemsMap.TryGetValue(CurrentRecipe.ID, out items) == false)
            {
                items = null;

                // Use crafting recipes, due to the fact that the crafter can change it now.
                string locaTerm;
                switch (CurrentRecipe.InteractionType)
                {
                    case RecipeData.InteractionTypes.ACTIVATION:
                        locaTerm = "UI/ActivationRecipe";
                        break;

                    case RecipeData.InteractionTypes.RECHARGE:
                        locaTerm = "UI/RechargeRecipe";
                        break;

                    default:
                        locaTerm = "Recipes/" + ItemIdentifiers.S.GetValue(CurrentItem.ID);
                        break;
                }

                // Falls back to the item's title when the localisation table has no entry for the
                // term.
                string itemTitle = Locale.Instance.ContainsKey(locaTerm) ? Locale.Instance.Get(locaTerm) : CurrentItem.Title;
                if (CurrentItem.Type == Item.Types.BOOK)
                {
                    BookItem book = (BookItem)CurrentItem;
                    if (book.IsVirtual)
                    {
                        itemTitle = Locale.Instance.Get("UI/ResearchVirtualBook");
                    }
                }

                this.Text = AlternativeOwner != null ? itemTitle : string.Empty;
                this.OverlayText = string.Empty; 
                this.SecondaryOverlayText = CurrentRecipe.Amount > 1 ? "x" + CurrentRecipe.Amount : string.Empty;
			}
			else
			{
                float craftTimeMultiplier = 1;
                for (int i = 0; i < items.size; i++)
				{
					CraftedItemData itemData = items[i];
					// Each entry's remaining time is its start time plus the recipe's actual craft
					// time for that entry's multiplier, minus now. Example: started at 10 with
					// craft time 30, at time 25 this adds 15.
					ttl += itemData.CraftStartTime + CurrentRecipe.GetActualCraftTime(itemData.CraftSpeeMultiplier) - Time.time;
                    if (i == 0)
                    {
                        // The first entry's multiplier sets the craft time that the progress
                        // fraction divides by.
                        craftTimeMultiplier = itemData.CraftSpeeMultiplier;
                    }
				}

                showProgress(ttl, craftTimeMultiplier);
			}

            bShowProgressBar = (items != null);
			ProgressBar.Visible = bShowProgressBar;
		}
		
		nextRefreshTime = Time.time + 0.1f;
	}

    void showProgress(float ttl, float craftTimeMultiplier = 1.0f)
    {
        // Overdue crafts clamp to zero rather than showing negative time.
        if (ttl < 0)
        {
            ttl = 0;
        }

        this.Text = string.Empty;
        this.OverlayText = DayController.RSecondsToString(ttl);
        this.SecondaryOverlayText = CurrentRecipe.Amount > 1 ? "x" + CurrentRecipe.Amount : string.Empty;

        // Fraction of one craft still remaining: TTL 15 over a 30 s craft gives 0.5. With several
        // queued items the summed TTL can push it above one.
        ProgressBar.SetProgress(ttl / CurrentRecipe.GetActualCraftTime(craftTimeMultiplier));
    }
}
