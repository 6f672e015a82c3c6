/*
 * Reports what an opened mystery box gave: it shows the box's icon, title and type background, and
 * one icon per given item with its amount. The static CurrentItem and GivenItemsMap are set before
 * the window is created, because Awake and Start read them, and OnDestroy clears both. Both
 * buttons only close the window.
 */
using System.Collections.Generic;
using UnityEngine;

public class MagicBoxReportWindow : UIWindow
{
	public static Item CurrentItem = null;
	/// <summary>
	/// Maps item ID to the amount given; each found entry becomes one labelled icon.
	/// </summary>
	public static Dictionary<int, int> GivenItemsMap;
	public UICustomButton CloseButton;
	public UICustomButton ActionButton;
	public UISprite Background;
	public UISprite Hilight;
	public UITexture DynamicTexture;
	public UILabel HeaderLabel;
	public UILabel ItemTitleLabel;
	public UILabel InfoLabel;
	public UILabel ContentsGroupLabel;
	public UIControlsGroup ContentsGroup;
	public GameObject ContentsGroupPrefab;
	private BoxCollider2D BoxCollision;

	protected override void Awake()
	{
		base.Awake();

		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		ActionButton.onClickAction = onActionButtonClick;
		CloseButton.onClickAction = onCloseButtonClick;

		UI.LoadDynamicTexture(DynamicTexture, "/Items/" + CurrentItem.IconName);
		HeaderLabel.text = CurrentItem.Title;
		ItemTitleLabel.text = CurrentItem.Title;
		// The report shows no info text.
		InfoLabel.text = string.Empty;

		ContentsGroupLabel.text = Locale.Instance.Get("UI/MysteryBox/GivenItems");
	}

	void Start()
	{
		ActionButton.Text = Locale.Instance.Get("UI/SurvivalWindow/FirstHeader");

		OpenableQuestItem box = (OpenableQuestItem)CurrentItem;

		if (box != null)
		{
			Background.Phase = (int)box.BoxType;

			fillContentsGroup();
		}
	}

	private void fillContentsGroup()
	{
		// At most seven found items are filled in; IDs matching neither a shop item nor an
		// artifact do not count, so eight given items with one unknown still fill seven.
		int Limit = 0;
		foreach (var item in GivenItemsMap)
		{
			UICustomButton button = UI.AddUIObject<UICustomButton>(ContentsGroup.CachedGameObject, ContentsGroupPrefab);
			Item dropItem = ShopsManager.S.GetAnyShopItem(item.Key);
			if (dropItem == null)
			{
				dropItem = ArtifactsDescriptions.S.GetItemByID(item.Key);
			}
			if (dropItem == null)
			{
				continue;
			}

			button.DynamicIconSubFolder = "Items";
			button.DynamicIcon = dropItem.IconName;
			// The caption is the exact amount given, not a range.
			button.Text = item.Value.ToString();
			button.onClickAction = (b) => { UI.ShowItemInformationWindow(dropItem); };

			Limit++;
			if (Limit >= 7)
			{
				break;
			}
		}

		ContentsGroup.Reposition(true);
	}
	

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Unloads the icon texture loaded in Awake.
		UITexturesManager.Unload(DynamicTexture);
		CurrentItem = null;

		GivenItemsMap = null;
	}

	protected override void onScreenResize()
	{
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		base.onScreenResize();
	}

	private void onActionButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	public override void Close(AnimationTypes animationType)
	{
		base.Close(animationType);
	}
}
