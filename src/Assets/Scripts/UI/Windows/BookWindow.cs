/*
 * Displays a book item's localized text. It grows the background to fit the text height and the
 * optional header image, and shifts the header, icon, buttons and contents to match. On phone
 * resolutions Start then scales the whole layout by 1.7. The static CurrentItem must be a BookItem
 * set before the window is created; Awake also marks the book viewed and read and learns its
 * linked recipes. Close attaches the pending OnClosed callback, plus a popup if any recipe was
 * newly learned, to the end of the close animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class BookWindow : UIWindow
{
	public UICustomButton CloseButton;
	public UICustomButton ActionButton;
	public UITexture DynamicTexture;
	public UISprite Background;
	public UISprite Header;
	public UISprite Hilight;
	public UILabel HeaderLabel;
	public UILabel ContentsLabel;

	/// <summary>
	/// Cast to BookItem in Awake and cleared in OnDestroy.
	/// </summary>
	public static Item CurrentItem;
	/// <summary>
	/// A one-shot callback that Close hands to UIWindowsManager and then clears.
	/// </summary>
	public static Action OnClosed = null;

	private BoxCollider2D BoxCollision;
	/// <summary>
	/// Holds only the recipes for which LearnRecipe returned true. Close uses it to decide whether
	/// to show the popup.
	/// </summary>
	private List<int> learnedRecipeIDs = new List<int>();


	protected override void Awake()
	{
		base.Awake();

		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		ActionButton.Text = Locale.Instance.Get("UI/BookWindow/Close");
		ActionButton.onClickAction = onCloseButtonClick;

		CloseButton.onClickAction = onCloseButtonClick;

		// Height of the label's placeholder text, measured before the book text replaces it.
		float initialSizeY = ContentsLabel.printedSize.y;

		string bookID = ItemIdentifiers.S.GetValue(CurrentItem.ID);
		BookItem book = (BookItem)CurrentItem;

		HeaderLabel.text = CurrentItem.Title;

		// Books in a series use an extra index segment, so each volume has its own contents key.
		string localeKey = "Books/" + bookID;
		if (book.IsPartOfSeries)
			localeKey += "/" + book.CurrentSeriesIndex;

		// Turns literal backslash-n pairs in the locale text into real line breaks.
		ContentsLabel.text = Locale.Instance.Get(localeKey + "/Contents").Replace(@"\n", "\n");

		// How much taller the new text prints than the placeholder, rounded to whole pixels.
		float ySpaceDelta = Mathf.Round(ContentsLabel.printedSize.y - initialSizeY);
		float textureSpaceDelta = 0.0f;

		// When the heights match, the full initial height is used as the extra space and the label
		// is moved down by half of it.
		if (ySpaceDelta == 0.0f)
		{
			ySpaceDelta = ySpaceDelta + initialSizeY;

			UI.RepositionY(ContentsLabel, ContentsLabel.cachedTransform.localPosition.y - initialSizeY * 0.5f);
		}

		DynamicTexture.Visible = (book.HeaderIconName.Length > 0);

		if (DynamicTexture.Visible)
		{
			UI.LoadDynamicTexture(DynamicTexture, "/" + book.HeaderIconName);
			textureSpaceDelta = DynamicTexture.height;
		}

		// The background grows by the text delta plus the icon height, and items above and below
		// move outward by half of each. For example, a delta of 40 and an icon of 60 add 100 to
		// the height and move the header up 50 and the action button down 50.
		Background.height += (int)(ySpaceDelta + textureSpaceDelta);

		float headerYPosDelta = Mathf.Round(ySpaceDelta * 0.5f);
		float textureYPosDelta = Mathf.Round(textureSpaceDelta * 0.5f);

		UI.RepositionY(Header, Header.cachedTransform.localPosition.y + headerYPosDelta + textureYPosDelta);
		UI.RepositionY(HeaderLabel, HeaderLabel.cachedTransform.localPosition.y + headerYPosDelta + textureYPosDelta);

		if (DynamicTexture.Visible)
			UI.RepositionY(DynamicTexture, DynamicTexture.cachedTransform.localPosition.y + headerYPosDelta);

		UI.RepositionY(ActionButton, ActionButton.CachedTransform.localPosition.y - headerYPosDelta - textureYPosDelta);
		UI.RepositionY(CloseButton, CloseButton.CachedTransform.localPosition.y + headerYPosDelta + textureYPosDelta);

		// Contents moves up by half the text delta but down by half the icon height, which leaves
		// room for the icon above it.
		UI.RepositionY(ContentsLabel, ContentsLabel.cachedTransform.localPosition.y + headerYPosDelta - textureYPosDelta);

		GameClient.player.PlayerData.MarkItemAsViewed(CurrentItem.ID);

		for(int i=0; i<book.LinkedRecipeIDs.Count; i++)
		{
			int recipeID = book.LinkedRecipeIDs[i];

			if (GameClient.player.PlayerData.LearnRecipe(recipeID))
				learnedRecipeIDs.Add(recipeID);
		}

		book.IsRead = true;
	}

	private void Start()
	{
		bool bPhone;

		// Only phone resolutions are rescaled; other layouts keep the sizes set in Awake.
		if (Useful.IsPhoneResolution(out bPhone))
		{
			float scale = 1.7f;

			// These deltas are taken before ScaleWidget runs, so they are based on the unscaled
			// sizes.
			float xResizeDelta = UI.GetScaleDelta(Background.width, scale);
			float yResizeDelta = UI.GetScaleDelta(Background.height, scale);
			float labelXResizeDelta = UI.GetScaleDelta(ContentsLabel.width, scale);

			float textureScaleDifference = 0.0f;

			UI.ScaleWidget(Background, scale, scale);
			UI.ScaleWidget(Header, scale, scale);

			if (DynamicTexture.Visible)
			{
				int prevHeight = DynamicTexture.height;

				UI.ScaleWidget(DynamicTexture, scale, scale);
				textureScaleDifference = DynamicTexture.height - prevHeight;
				UI.RepositionY(DynamicTexture, DynamicTexture.cachedTransform.localPosition.y + yResizeDelta + Background.cachedTransform.localPosition.y - textureScaleDifference * 0.5f); // Move it to the top
			}

			CloseButton.CachedTransform.localScale = new Vector3(scale, scale, scale);
			ContentsLabel.fontSize = Mathf.RoundToInt(ContentsLabel.fontSize * scale);
			ContentsLabel.width = Mathf.RoundToInt(ContentsLabel.width * scale);

			HeaderLabel.Alias = null;
			HeaderLabel.fontSize = Mathf.RoundToInt(HeaderLabel.fontSize * scale);

			UI.RepositionY(Header, Header.cachedTransform.localPosition.y + yResizeDelta - Background.cachedTransform.localPosition.y);
			UI.RepositionY(HeaderLabel, HeaderLabel.cachedTransform.localPosition.y + yResizeDelta - Background.cachedTransform.localPosition.y);
			UI.RepositionXY(CloseButton, CloseButton.CachedTransform.localPosition.x + xResizeDelta, CloseButton.CachedTransform.localPosition.y + yResizeDelta - Background.cachedTransform.localPosition.y);

			UI.RepositionXY(ContentsLabel, ContentsLabel.cachedTransform.localPosition.x - labelXResizeDelta, ContentsLabel.cachedTransform.localPosition.y + yResizeDelta + Background.cachedTransform.localPosition.y - textureScaleDifference);

			UILabel label = ActionButton.GetLabel(0);
			label.fontSize = Mathf.RoundToInt(label.fontSize * scale);
			label.width = Mathf.RoundToInt(label.width * scale);
			label.height = Mathf.RoundToInt(label.height * scale);

			ActionButton.ScaleContents(scale, scale);
			UI.RepositionY(ActionButton, ActionButton.CachedTransform.localPosition.y - yResizeDelta);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		UITexturesManager.Unload(DynamicTexture);

		CurrentItem = null;
	}

	protected override void onScreenResize()
	{
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		base.onScreenResize();
	}


	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	public override void Close(AnimationTypes animationType)
	{
		// Plain assignment replaces any pending handler; the += below then adds the popup, so both
		// run.
		if (OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}

		if (learnedRecipeIDs.Count > 0)
		{
			UIWindowsManager.OnAnimationsEnd += delegate()
			{
				string text = Locale.Instance.Get("UI/LearnedNewRecipes");

				// The popup is skipped when no HUD exists or when the same message is already
				// shown or queued.
				if ((HUD.Instance != null) && !HUD.Instance.IsPopupMessageShownOrQueued(text))
					HUD.Instance.ShowPopupMessage(HUD.PopupMessageAnimationTypes.LEARNED_RECIPE, text, 3.0f, UIColors.Instance.AvailableRecipeReportColor);
			};
		}

		base.Close(animationType);
	}
}
