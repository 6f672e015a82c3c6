/*
 * Offers a purchasable mystery box: it shows the box's icon, title and type background, and
 * previews its possible contents in two groups built from the box's two drop lists. The static
 * CurrentItem, Container, ProductData and PurchaseCallback are set before the window is created,
 * since Awake and Start read them, and OnDestroy clears CurrentItem, Container and ProductData.
 * The action button arms PurchaseCallback and Close then passes it to
 * UIWindowsManager.OnAnimationsEnd; the close button closes without it.
 */
using 	Soomla.Store;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MagicBoxWindow : UIWindow
{
	public static Item CurrentItem = null;
	public static IAPContainer Container;
	public static VirtualGood ProductData;
	public static Action PurchaseCallback;
	public UICustomButton CloseButton;
	public UICustomButton ActionButton;
	public UISprite Background;
	public UISprite Hilight;
	public UITexture DynamicTexture;
	public UILabel HeaderLabel;
	public UILabel ItemTitleLabel;
	public UILabel InfoLabel;
	public UILabel FirstContentsGroupLabel;
	public UILabel SecondContentsGroupLabel;
	public UILabel PropositionLabel;
	public UIControlsGroup FirstContentsGroup;
	public UIControlsGroup SecondContentsGroup;
	public GameObject ContentsGroupPrefab;
	private BoxCollider2D BoxCollision;
	private Action onClosed;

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
		InfoLabel.text = string.Format(Locale.Instance.Get("UI/MysteryBox/Info"), CurrentItem.Title);

		FirstContentsGroupLabel.text = Locale.Instance.Get("UI/MysteryBox/PotentialContents1");
		SecondContentsGroupLabel.text = Locale.Instance.Get("UI/MysteryBox/PotentialContents2");
		PropositionLabel.text = Locale.Instance.Get("UI/MysteryBox/Proposition");
	}

	void Start()
	{
		UI.ConfigurePurchaseButton(ActionButton, Container, ProductData);
	

		OpenableQuestItem box = (OpenableQuestItem)CurrentItem;

		if (box != null)
		{
			// The box type picks the background sprite phase.
			Background.Phase = (int)box.BoxType;

			fillContentsGroup(box.FirstDropListID, FirstContentsGroup);
			fillContentsGroup(box.SecondDropListID, SecondContentsGroup);
		}
	}

	private void fillContentsGroup(int dropListID, UIControlsGroup group)
	{		
		// The first group lists items without amounts and the second with amount ranges; show is
		// true only for the first group.
		bool show = FirstContentsGroup == group;
		Dictionary<int, ItemData> itemsMap = new Dictionary<int, ItemData>();
		if (DropListsManager.S.DropListsMap.ContainsKey (dropListID)) {
			DropList drop = DropListsManager.S.DropListsMap[dropListID];
			if (drop != null)
			{
				for (int i = 0; i < drop.VariantsList.Count; i++)
				{
					DropListVariant dropVariant = drop.VariantsList[i];
					LootGroup group2 = LootGroupsManager.S.GetLootGroup(dropVariant.GroupID);
					if (group2 != null)
					{
						for (int j = 0; j < group2.VariantsList.Count; j++)
						{
							LootGroupVariant lootVariant = group2.VariantsList[j];
							// Only loot variants sourced from XSOLLA or SHOPS are previewed; other
							// source types are skipped.
							if (lootVariant.SourceType == LootGroupVariant.SourceTypes.XSOLLA || lootVariant.SourceType == LootGroupVariant.SourceTypes.SHOPS)
							{
								ItemData data = null;
								if (!itemsMap.TryGetValue(lootVariant.EntityID, out data))
								{				
									// For the first group both amounts are -1, which later gives
									// the icon an empty caption.
									data = new ItemData(show ? -1 : lootVariant.EntityAmountRange[0], show ? -1 : lootVariant.EntityAmountRange[1]);
									// A variant with probability below 1 may drop nothing, so its
									// minimum becomes 0, e.g. a 0.5-chance range of 2–5 shows as
									// 0–5.
									if(!show && dropVariant.Probability < 1)
									{
										data.MinAmount = 0;
									}
									itemsMap.Add(lootVariant.EntityID, data);
								}
								else if(!show)
								{
									// A repeated item ID keeps the largest min and max seen across
									// variants, e.g. ranges 1–3 and 2–5 merge to 2–5.
									if(lootVariant.EntityAmountRange[0] > data.MinAmount)
									{
										data.MinAmount = lootVariant.EntityAmountRange[0];
									}
									if(lootVariant.EntityAmountRange[1] > data.MaxAmount)
									{
										data.MaxAmount = lootVariant.EntityAmountRange[1];
									}
								}
							}
						}
					}
				}
			}
		}
		// At most seven found items are filled in per group; entries whose ID matches neither a
		// shop item nor an artifact do not count toward the limit.
		int Limit = 0;
		foreach(var item in itemsMap)
		{
			UICustomButton button = UI.AddUIObject<UICustomButton>(group.CachedGameObject, ContentsGroupPrefab);
			// The ID is looked up among shop items first, then among artifacts.
			Item dropItem = ShopsManager.S.GetAnyShopItem(item.Key);
			if(dropItem == null)
			{
				dropItem = ArtifactsDescriptions.S.GetItemByID(item.Key);
			}
			if(dropItem == null)
			{
				continue;
			}
			
			button.DynamicIconSubFolder = "Items";
			button.DynamicIcon = dropItem.IconName;
			if(item.Value.MinAmount == -1)
			{
				button.Text = String.Empty;
			}
			else
			{
				// Equal min and max show a single number, otherwise the localized range format,
				// e.g. 0 and 5 as a range.
				button.Text = (item.Value.MinAmount == item.Value.MaxAmount) ? item.Value.MinAmount.ToString() : String.Format(Locale.Instance.Get("UI/MysteryBox/PotentialAmount"), item.Value.MinAmount, item.Value.MaxAmount);
			}
			button.onClickAction = (b) => { UI.ShowItemInformationWindow(dropItem); };
			
			Limit++;
			if (Limit >= 7)
			{
				break;
			}
		}
		

		group.Reposition(true);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		UITexturesManager.Unload(DynamicTexture);
		// Statics are reset so the next box window starts without this one's data.
		CurrentItem = null;
		Container = null;
		ProductData = null;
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
		// Only the action button arms the purchase callback; the close button leaves it unset.
		onClosed = PurchaseCallback;
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	public override void Close(AnimationTypes animationType)
	{
		// onClosed is cleared here so the callback is handed over only once.
		if (onClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = PurchaseCallback;
			onClosed = null;
		}

		base.Close(animationType);
	}

	/// <summary>
	/// Amount range for one previewed item; -1 in both fields means the amounts are hidden.
	/// </summary>
	internal class ItemData
	{
		public int MinAmount;
		public int MaxAmount;

		public ItemData(int minAmount, int maxAmount)
		{
			MinAmount = minAmount;
			MaxAmount = maxAmount;
		}
	}
}
