/*
 * Shows one blueprint at a time with its icon, header, description and up to four
 * required-component rows, each giving how many of that component the player holds against how
 * many are needed. The player can step through the blueprints that are not yet assembled and are
 * offered in the current game mode. The static Blueprint must be set before the window is created:
 * Awake builds the candidate list and finds its index, Start fills the rows, and the next and
 * previous buttons replace Blueprint and refill the rows. Assembly runs only after the close
 * animation ends, and OnDestroy clears Blueprint.
 */
using System;
using UnityEngine;


public class BlueprintWindow : UIWindow
{
	public UICustomButton CloseButton;
	public UICustomButton AssembleButton;
	public UICustomButton NextBlueprintButton;
	public UICustomButton PreviousBlueprintButton;
	public UIControlsGroup RequiredComponentsGroup;
	public UITexture DynamicTexture;
	public UISprite Hilight;
	public UISprite TableHeader;
	public UISprite TableBackground;
	public UILabel HeaderLabel;
	public UILabel DescriptionLabel;
	public UILabel RequiredCompomentsLabel;
	public GameObject RequiredComponentPrefab;

	/// <summary>
	/// Set by the caller before opening. Awake reads it to find the starting index,
	/// setBlueprintData reads it to fill the window, and OnDestroy sets it back to null.
	/// </summary>
	public static BlueprintData Blueprint = null;

	private BoxCollider2D BoxCollision;

	/// <summary>
	/// Position of the shown blueprint in blueprintsList. It stays 0 if Blueprint is not among the
	/// candidates.
	/// </summary>
	private int bluePrintIndex;
	private BetterList<UIRequiredIngredientInfo> componentsList = new BetterList<UIRequiredIngredientInfo>();
	private BetterList<BlueprintData> blueprintsList = new BetterList<BlueprintData>();
	private BetterList<RecipeData> recipesList = new BetterList<RecipeData>();

	/// <summary>
	/// -1 means the hotkey delay has not started yet; float.MaxValue means the hotkey has already
	/// closed the window.
	/// </summary>
	private float nextHotKeyTime = -1.0f;


	protected override void Awake()
	{
		base.Awake();

		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		RequiredCompomentsLabel.text = Locale.Instance.Get("UI/RequiredComponents/Header");

		CloseButton.onClickAction = onCloseButtonClick;
		AssembleButton.onClickAction = onAssembleButtonClick;
		NextBlueprintButton.onClickAction = onNextBluePrintButtonClick;
		PreviousBlueprintButton.onClickAction = onPreviousBlueprintButtonClick;

		foreach(var entry in BlueprintsManager.S.BlueprintsMap)
		{
			// Skips blueprints that are already assembled or that the current game mode does not
			// support.
			if (GameClient.player.PlayerData.IsBlueprintAssembled(entry.Key) || !entry.Value.SupportedGameModes.Contains(GlobalPlayerData.S.CurrentGameMode))
				continue;
			
			// The index is taken before Add, so it equals the current size; for example, the third
			// accepted blueprint gets index 2.
			if (entry.Value == Blueprint)
				bluePrintIndex = blueprintsList.size;

			blueprintsList.Add(entry.Value);
		}

		// Four rows are created once and reused for every blueprint. fillRequiredComponents fills
		// them in order and hides the ones it does not use.
		for (int i = 0; i < 4; i++)
		{
			UIRequiredIngredientInfo info = UI.AddUIObject<UIRequiredIngredientInfo>(RequiredComponentsGroup.CachedGameObject, RequiredComponentPrefab);
			componentsList.Add(info);

			info.ActionButton.Text = Locale.Instance.Get("UI/Inventory/Info");
			info.ActionButton.onClickAction = onComponentActionButtonClick;
			info.ActionButton.UserData = info;
		}

		RequiredComponentsGroup.Reposition(true);
		updateBlueprintSwitchButtons();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		UITexturesManager.Unload(DynamicTexture);

		Blueprint = null;
	}

	private void Start()
	{
		setBlueprintData();

		AssembleButton.Text = Locale.Instance.Get("UI/BlueprintWindow/Assemble");
	}

	private void setBlueprintData()
	{
		UI.LoadDynamicTexture(DynamicTexture, "/Items/" + Blueprint.IconName);

		// Lowercases only the first character so the title reads naturally inside the localized
		// header; "Iron Sword" becomes "iron Sword". An empty title is used unchanged.
		string lowerTitle = Blueprint.Title.Length > 0 ? Blueprint.Title.Substring(0, 1).ToLower() + Blueprint.Title.Substring(1, Blueprint.Title.Length - 1) : Blueprint.Title;
		HeaderLabel.text = string.Format(Locale.Instance.Get("UI/BlueprintWindow/Header"), lowerTitle);

		DescriptionLabel.text = Blueprint.Description;

		fillRequiredComponents();
	}

	private void fillRequiredComponents()
	{
		int index = 0;
		bool bEnoughComponents = true;

		foreach(var kvp in Blueprint.RequiredComponentsMap)
		{
			UIRequiredIngredientInfo info = componentsList[index];
			index++;

			if (!addRequiredComponent(info, kvp.Key, kvp.Value))
				bEnoughComponents = false;
		}

		// Hides rows left visible by a previously shown blueprint that needed more components.
		for (int i = index; i < componentsList.size; i++)
		{
			UIRequiredIngredientInfo info = componentsList[i];
			info.Visible = false;
			info.ActionButton.Visible = false;
		}

		// Assemble stays enabled only if every filled row reported enough items.
		AssembleButton.IsDisabled = !bEnoughComponents;
	}

	private bool addRequiredComponent(UIRequiredIngredientInfo info, int itemID, int amount)
	{
		// When no shop knows the item, the lookup falls back to the artifact descriptions.
		Item item = ShopsManager.S.GetAnyShopItem(itemID);

		if (item == null)
			item = ArtifactsDescriptions.S.GetItemByID(itemID);

		UI.LoadDynamicTexture(info.DynamicTexture, "/Items/" + item.IconName);

		int total = GameClient.player.Inventory.GetTotalAmount(itemID, true);

		info.DataID = itemID;
		info.PostfixLabel.text = item.Title;
		info.AdditionalLabel.text = total + " / " + amount;

		info.PostfixLabel.color = item.IsPremium ? UIColors.Instance.PremiumItemColor : Color.white;
		// A shortfall such as "1 / 3" is shown in red.
		info.AdditionalLabel.color = total < amount ? Color.red : Color.white;

		info.Visible = true;
		info.ActionButton.Visible = true;

		info.ActionButton.Text = Locale.Instance.Get("UI/Inventory/Info");
		info.ActionButton.onClickAction = onComponentActionButtonClick;
		info.ActionButton.UserData = info;

		return total >= amount;
	}

	private void updateBlueprintSwitchButtons()
	{
		// Next is shown only when a later entry exists; with three candidates and index 2 it is
		// hidden. Previous is hidden at index 0.
		NextBlueprintButton.Visible = blueprintsList.size > 1 && bluePrintIndex < blueprintsList.size - 1;
		PreviousBlueprintButton.Visible = blueprintsList.size > 1 && bluePrintIndex > 0;
	}


	protected override void Update()
	{
		base.Update();

		// The 0.2 second delay starts only once the opening animation has finished, so a key held
		// while the window animates in does not close it at once.
		if ((nextHotKeyTime == -1.0f) && !IsAnimating)
			nextHotKeyTime = Time.realtimeSinceStartup + 0.2f;

		if ((nextHotKeyTime != -1.0f) &&
			(Time.realtimeSinceStartup >= nextHotKeyTime) &&
			IsActive() &&
			Input.GetKey(GlobalPlayerData.S.HotKeySettings.InteractWithNightMessage.Code))
		{
			onCloseButtonClick(CloseButton);
			// float.MaxValue keeps the hotkey from firing again while the window is closing.
			nextHotKeyTime = float.MaxValue;
		}
	}

	protected override void onScreenResize()
	{
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		base.onScreenResize();
	}


	private void onComponentActionButtonClick(UICustomButton button)
	{
		// UserData holds the row itself, as assigned in Awake and addRequiredComponent.
		UIRequiredIngredientInfo info = (UIRequiredIngredientInfo)button.UserData;
		if (info == null)
			return;

		Item item = ShopsManager.S.GetAnyShopItem(info.DataID);

		if (item == null)
			item = ArtifactsDescriptions.S.GetItemByID(info.DataID);

		recipesList.Clear();
		// Gathers the recipes for the component and passes the selected one to ItemInfoWindow
		// through a static field before that window is shown.
		RecipesManager.S.FindRecipes(item.ID, null, ref recipesList);
		ItemInfoWindow.CurrentItemRecipe = RecipesManager.S.SelectOptimalRecipe(ref recipesList);

		UI.ShowItemInformationWindow(item);
	}

	private void onNextBluePrintButtonClick(UICustomButton button)
	{
		// Stays in range because updateBlueprintSwitchButtons hides this button at the last entry.
		bluePrintIndex++;
		Blueprint = blueprintsList[bluePrintIndex];

		updateBlueprintSwitchButtons();
		setBlueprintData();
	}

	private void onPreviousBlueprintButtonClick(UICustomButton button)
	{
		bluePrintIndex--;
		Blueprint = blueprintsList[bluePrintIndex];

		updateBlueprintSwitchButtons();
		setBlueprintData();
	}

	private void onAssembleButtonClick(UICustomButton button)
	{
		// Copied to a local so the deferred delegate does not read the static Blueprint, which
		// OnDestroy sets to null.
		int _blueprintID = Blueprint.ID;

		UIWindowsManager.OnAnimationsEnd = delegate()
		{
			GameClient.player.PlayerData.AssembleBlueprint(_blueprintID);
		};

		Close(AnimationTypes.FADE_AND_SCALE);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
