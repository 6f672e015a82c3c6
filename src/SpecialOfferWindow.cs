/*
 * Presents a special offer described by the static OfferData, which must be set before the window
 * is created. Awake looks up the IAP container for the offer and searches the Soomla store goods
 * for the one whose item id maps to that container. It then sizes the backdrop and fills the
 * labels. Start configures the purchase button and builds up to seven content icons. Pressing the
 * action button stores a purchase callback that Close hands to the window manager, while the close
 * button closes without one.
 */
using UnityEngine;

public class SpecialOfferWindow : UIWindow
{
	public UICustomButton CloseButton;
	public UICustomButton ActionButton;
	public UISprite       Background;
	public UISprite       Hilight;
	public UITexture      DynamicTexture;
	public UILabel        HeaderLabel;
	public UILabel        FirstInfoLabel;
	public UILabel        SecondInfoLabel;
	public UILabel        ContentsLabel;
	public UILabel        TTLLabel;
	public UIControlsGroup ContentsGroup;
	public GameObject ContentsGroupPrefab;

	public static SpecialOfferData OfferData = null;

	private BoxCollider2D BoxCollision = null;
	/// <summary>
	/// An instance field, unlike the static OnClosed of the other windows; only the action button
	/// sets it.
	/// </summary>
	private System.Action onClosed = null;

	private IAPContainer Container;
	private Soomla.Store.VirtualGood ProductData;

	protected override void Awake()
	{
		base.Awake();

		Container = IAPData.S[OfferData.IAPContainerID];

		Soomla.Store.VirtualGood[] tmpSoomlaGoods = GameLauncher.SoomlaStoreAssets.GetGoods();
		// Goods are compared by mapping each store item id back to a container ID; if several
		// match and pass the checks, the last one is kept.
		for (int i = 0; i < tmpSoomlaGoods.Length; ++i)
		{
			Soomla.Store.VirtualGood tmpGoodItem = tmpSoomlaGoods[i];
			int tmpID = IAPIdentifiers.S.FindIDByValue(tmpGoodItem.ItemId);
			if (tmpID == Container.ID)
			{
				Soomla.Store.PurchaseWithMarket purchaseType = (Soomla.Store.PurchaseWithMarket)tmpGoodItem.PurchaseType;
				// Goods without a market item are logged and skipped, leaving ProductData
				// unchanged.
				if (purchaseType == null || purchaseType.MarketItem == null)
				{
                    Debug.LogError("Can't process IAP container " + Container.Title + " - invalid SOOMLA data!!!");
					continue;
				}

				try
				{
					// Used only as a check: if the product id lookup throws, the good is logged
					// and skipped.
					Soomla.Store.StoreInfo.GetPurchasableItemWithProductId(purchaseType.MarketItem.ProductId);
				}
				catch (System.Exception e)
				{
					Debug.LogError("SOOMLA logic failure!");
					Debug.LogException(e);
					continue;
				}

				ProductData = tmpGoodItem;
			}
		}

		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		ActionButton.onClickAction = onActionButtonClick;
		CloseButton.onClickAction = onCloseButtonClick;

		UI.LoadDynamicTexture(DynamicTexture, "/Items/" + Container.IconName);

		HeaderLabel.text = Locale.Instance.Get("UI/SpecialOffer/Header");
        FirstInfoLabel.text = Locale.Instance.Get("SpecialOffers/" + SpecialOffersIdentifiers.S.GetValue(OfferData.ID) + "/Info");
		SecondInfoLabel.text = string.Format(Locale.Instance.Get("UI/SpecialOffer/Disclaimer"), Container.Title);
		ContentsLabel.text = string.Format(Locale.Instance.Get("UI/SpecialOffer/Contents"), Container.Title);
		TTLLabel.text = string.Format(Locale.Instance.Get("UI/SpecialOffer/TimeLimit"), OfferData.getTTL());
	}

	private void Start()
	{
		UI.ConfigurePurchaseButton(ActionButton, Container, ProductData);
		fillContentsGroup();
	}

	private void fillContentsGroup()
	{
		int iconCount = 0;
		// Items are resolved by entity ID, from the shops first and then from artifact
		// descriptions; entries found in neither are skipped.
		for (int i = 0; i < Container.SetItems.Count; i += 1)
		{
			IAPContainer tmpContainer = Container.SetItems[i];
			UICustomButton GiftIconControl = UI.AddUIObject<UICustomButton>(ContentsGroup.CachedGameObject, ContentsGroupPrefab);
            Item tmpItem = ShopsManager.S.GetAnyShopItem(tmpContainer.EntityID);
            if (tmpItem == null)
            {
                tmpItem = ArtifactsDescriptions.S.GetItemByID(tmpContainer.EntityID);
            }

			if (tmpItem == null) continue;
			// Amount is set on the result of Clone() rather than on the instance returned by the
			// lookup.
			tmpItem = tmpItem.Clone();
			tmpItem.Amount = tmpContainer.Amount;

			GiftIconControl.DynamicIconSubFolder = "Items";
			GiftIconControl.DynamicIcon = tmpItem.IconName;
			// An amount of 3 shows "x3"; an amount of 1 shows no text.
			GiftIconControl.Text = tmpContainer.Amount > 1 ? "x" + tmpContainer.Amount : string.Empty;
			// tmpItem is declared inside the loop body, so each lambda captures its own item.
			GiftIconControl.onClickAction = (UICustomButton b) => { UI.ShowItemInformationWindow(tmpItem); };

			++iconCount;
			// Stops after seven shown items; skipped entries do not count toward the limit.
			if (iconCount >= 7) break;
		}
		ContentsGroup.Reposition(true);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		UITexturesManager.Unload(DynamicTexture);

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
		// The purchase runs from the window manager after Close, not directly here.
		onClosed = () => { UI.ProcessIAPPurchase(Container, ProductData); };

		Close(AnimationTypes.FADE_AND_SCALE);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	public override void Close(AnimationTypes animationType)
	{
		if (onClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = onClosed;
			onClosed = null;
		}

		base.Close(animationType);
	}
}
