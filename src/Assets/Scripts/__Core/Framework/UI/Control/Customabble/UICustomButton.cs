/*
 * A layered UI button that shows a sprite or dynamic texture per layer, a color and an offset for
 * each visual state (default, pushed or disabled) of its current phase, and passes mouse press,
 * click and double-click events on to its delegates. Awake pads the phase data, caches layer,
 * label and collider baselines and then syncs the look. Presses, hover changes in Update,
 * disabling, forced-press, phase changes and sprite edits all end in synchronizeState, which
 * updates layers first and then label fonts and positions. The static CurrentPressedButtons and
 * CurrentHilightedButton are shared by every instance, and UnPress, hiding, disabling, input
 * unblocking and OnDestroy remove this button from them. While the button is hidden the live box
 * collider is zero-sized and its real size is held in a cache, so size edits made while hidden go
 * to that cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class UICustomButton : UIControl
{
	/// <summary>
	/// Layer indices into spritesList and into each phase's per-state sprite-name lists; Icon reads
	/// and writes the overlay layer.
	/// </summary>
	public const int BackgroundSpriteIndex =		0;
	public const int OverlaySpriteIndex =			1;
	public const int SecondaryOverlaySpriteIndex =	2;
	public const int ThirdOverlaySpriteIndex =		3;
	
	/// <summary>
	/// ApplyAliases indexes a label's font aliases with these through CurrentStateIndex, which only
	/// ever yields default, pushed or disabled.
	/// </summary>
	public const int DefaultStateIndex =	0;
	public const int PushedStateIndex =		1;
	public const int DisabledStateIndex =	2;
	public const int CustomStateIndex =		3;
	public const int AdditionalStateIndex =	4; // not used (reserved for internal tech purpose)
	
	/// <summary>
	/// Indices into a phase's Labels list; Awake pads every phase to GetLabelsCount() labels so
	/// these three stay in range.
	/// </summary>
	public const int PrimaryLabelIndex =			0;
	public const int OverlayLabelIndex =			1;
	public const int SecondaryOverlayLabelIndex =	2;

	/// <summary>
	/// Set by an accepted left-button press and cleared by its release or UnPress; it selects the
	/// pushed look and the pressed label offset.
	/// </summary>
	public bool IsPressed { get; private set; }
	#region Inspector fields
	
	/// <summary>
	/// Per-layer sprites, ordered by the sprite index constants; state updates drive them only when
	/// bDynamicLayersMode is off.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private List<UISprite> spritesList = new List<UISprite>(3);
	
	/// <summary>
	/// Dynamic-texture layers; in dynamic layers mode they replace the sprites and take their names
	/// from the same per-state sprite-name lists. DynamicIcon uses slot 0 and SecondaryDynamicIcon
	/// uses slot 1.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private List<UITexture> texturesList = new List<UITexture>(1);
	
	public Transform Sprites;
	/// <summary>
	/// When set, SetText on the primary label resizes the background sprite to the printed text
	/// width.
	/// </summary>
	public bool bAutoExtendBackground;
	/// <summary>
	/// Chooses whether state updates drive texturesList (true) or spritesList (false), and which of
	/// the two Awake records base positions for.
	/// </summary>
	public bool bDynamicLayersMode;
	/// <summary>
	/// Chooses what the Visible setter turns off: the 3D BoxCollider when true, or the
	/// BoxCollider2D and PolygonCollider2D when false.
	/// </summary>
	public bool bThreeDimensional;
	/// <summary>
	/// When set, onSpriteNameUpdate draws each sprite at half alpha while hovered and at full alpha
	/// otherwise, overwriting the value set by Alpha.
	/// </summary>
	public bool bChangeAlphaWhenHilighted;
	
	/// <summary>
	/// One entry per phase; Awake ensures at least one, and Phase indexes it directly.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	protected List<CustomButtonPhaseData> phasesList;

	[HideInInspector]
	[SerializeField]
	private bool bUseStateColors;
	
	[SerializeField]
	[HideInInspector]
	private bool bUseStateOffsets;
	#endregion
	public List<CustomButtonPhaseData> PhasesList
	{
		get
		{
			return phasesList;
		}
	}

	public System.Action<UICustomButton> onClickAction;
	public System.Action<UICustomButton> onRightClickAction;
	public System.Action<UICustomButton, bool> onPressAction;
	public System.Action<UICustomButton> onDisabledClickAction;
	public System.Action<UICustomButton, bool> onDisabledPressAction;
	public System.Action<UICustomButton> onDoubleClickAction;
	/// <summary>
	/// Buttons currently held down, shared by all instances; onPress adds to it, and a release,
	/// UnPress or OnDestroy removes from it.
	/// </summary>
	public static BetterList<UICustomButton> CurrentPressedButtons = new BetterList<UICustomButton>();
	/// <summary>
	/// Update lets a hovered button claim this slot only when it is empty or already held by the
	/// same button, so only one button shows hover at a time.
	/// </summary>
	public static UICustomButton CurrentHilightedButton = null; // what CustomButton is hilighted (mouse) now

	/// <summary>
	/// Cached phasesList[curPhase]; several members fill it when it is still null.
	/// </summary>
	protected CustomButtonPhaseData curPhaseData;
	protected bool bHilighted;
	
	/// <summary>
	/// Label local positions taken in Awake from the first phase. ApplyAliases places each label at
	/// this position plus the matching additionalLabelOffsets entry, the shift added by background
	/// auto-extension.
	/// </summary>
	private Vector2[] defaultLabelOffsets;
	private Vector2[] additionalLabelOffsets;
	/// <summary>
	/// These three form the auto-extension baseline captured in Awake: the background width, that
	/// width minus the printed primary text, and the button's starting x.
	/// </summary>
	private int defaultBackgroundWidth;
	private float defaultBackgroundWidthOffset;
	private float xDefaultButtonPos;
	
	public object UserData;
	
	public string DynamicIconSubFolder = string.Empty;
	/// <summary>
	/// Holds texture positions in dynamic layers mode and sprite positions otherwise; state offsets
	/// are added to these, so they never accumulate.
	/// </summary>
	protected List<Vector2> spritesOffsetsList = new List<Vector2>(3); // default current layer positions
	public override bool Visible
	{
		get
		{
			return bVisible;
		}
		set
		{
			if (bVisible != value)
			{
				bVisible = value;
				
				// set BoxCollider size to zero, because the button cannot be pressed when it's not visible
				if (bThreeDimensional)
				{
					BoxCollider boxCollider = BoxCollision3D;
					if (boxCollider != null)
					{
						// Save the live size before zeroing it so that showing the button again
						// restores it; SetText, ChangeCollisionWidth and ScaleContents write to
						// this cache while the button is hidden.
						if (!bVisible)
						{
							actualBoxCollider3DSize = boxCollider.size;
						}
						boxCollider.size = bVisible ? actualBoxCollider3DSize : Vector3.zero;
					}
				}
				else
				{
					BoxCollider2D boxCollider = BoxCollision;
					if (boxCollider != null)
					{
						if (!bVisible)
						{
							actualBoxColliderSize = boxCollider.size;
						}
						boxCollider.size = bVisible ? actualBoxColliderSize : Vector2.zero;
					}
					
					PolygonCollider2D polygonCollider = PolygonCollision;
					if (polygonCollider != null)
					{
						// The polygon collider is turned off rather than resized.
						polygonCollider.enabled = bVisible;
					}
				}

				// if we try to hide this button, remove it from current pressed buttons
				if (CurrentPressedButtons.Contains(this))
				{
					UnPress();
				}
				
				// Only the layers and the current phase's labels are toggled; labels of other
				// phases keep their own visibility.
				for (int i = 0; i < spritesList.Count; ++i)
				{
					spritesList[i].Visible = value;
				}
				
				for (int i = 0; i < texturesList.Count; ++i)
				{
					texturesList[i].Visible = value;
				}

				// Change curPhaseData for subclasses which can override Awake method
				if (curPhaseData == null)
				{
					curPhaseData = phasesList[curPhase];
				}
				
				for (int i = 0; i < curPhaseData.Labels.Count; ++i)
				{
					LabelData labelData = curPhaseData.Labels[i];
					if (labelData.label != null)
					{
						labelData.label.Visible = value;
					}
				}
				
				onVisibilityChange();
			}
		}
	}
	private Vector3 actualBoxCollider3DSize = Vector3.zero;
	private Vector2 actualBoxColliderSize   = Vector2.zero;

	private Vector2 defaultBoxColliderSize   = Vector2.zero;
	private Vector2 defaultBoxColliderCenter = Vector2.zero;
	
	private float globalAlpha = 1.0f;
	public float Alpha
	{
		get
		{
			return globalAlpha;
		}
		set
		{
			if (globalAlpha != value)
			{
				globalAlpha = value;
				
				// A later sync with bChangeAlphaWhenHilighted set overwrites this sprite alpha
				// with 0.5 or 1.
				for (int i = 0; i < spritesList.Count; ++i)
				{
					spritesList[i].alpha = globalAlpha;
				}
				
				for (int i = 0; i < texturesList.Count; ++i)
				{
					texturesList[i].alpha = globalAlpha;
				}
				
				for (int i = 0; i < curPhaseData.Labels.Count; ++i)
				{
					LabelData labelData = curPhaseData.Labels[i];
					if (labelData.label != null)
					{
						labelData.label.alpha = globalAlpha;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Marks the phase as set by hand even when the value is unchanged, so Awake will not reset it
	/// to 0. A new value replaces curPhaseData and resyncs through onPhaseChange, and a value
	/// outside phasesList throws.
	/// </summary>
	public override int Phase
	{
		set
		{
			bManualPhaseSet = true;
			if (curPhase != value)
			{
				curPhaseData = phasesList[value];
				curPhase = value;
				onPhaseChange();
			}
		}
	}
	
	private bool bDisabled;
	public override bool IsDisabled
	{
		get
		{
			return bDisabled;
		}
		set
		{
			if (bDisabled != value)
			{
				// A change releases this button if it is held, then resyncs its look.
				bDisabled = value;
				
				for(int i = 0; i < CurrentPressedButtons.size; ++i)
				{
					UICustomButton btn = CurrentPressedButtons.buffer[i];
					if (btn == this)
					{
						btn.UnPress();
						break;
					}
				}
				
				synchronizeState();
			}
		}
	}
	private bool bManualPhaseSet = false;
	
	/// <summary>
	/// Shows the pushed look without marking the button as pressed or adding it to
	/// CurrentPressedButtons.
	/// </summary>
	private bool bForcedPressedState;
	public bool IsForcedPressedState
	{
		get
		{
			return bForcedPressedState;
		}
		set
		{
			if (bForcedPressedState != value)
			{
				bForcedPressedState = value;
				
				synchronizeState();
			}
		}
	}
	
	public bool UseStateColors
	{
		get
		{
			return bUseStateColors;
		}
	}
	
	public bool UseStateOffsets
	{
		get
		{
			return bUseStateOffsets;
		}
	}

	public string Text
	{
		get
		{
			return GetText(PrimaryLabelIndex);
		}
		
		set
		{
			SetText(PrimaryLabelIndex, value);
		}
	}
	
	public string OverlayText
	{
		get
		{
			return GetText(OverlayLabelIndex);
		}
		
		set
		{
			SetText(OverlayLabelIndex, value);
		}
	}
	
	public string SecondaryOverlayText
	{
		get
		{
			return GetText(SecondaryOverlayLabelIndex);
		}
		
		set
		{
			SetText(SecondaryOverlayLabelIndex, value);
		}
	}
	
	public virtual string Icon
	{
		get
		{
			return curPhaseData.DefaultSpriteNames.Count > OverlaySpriteIndex ? curPhaseData.DefaultSpriteNames[OverlaySpriteIndex] : string.Empty;
		}
		set
		{
			SetSpritesForLayer(OverlaySpriteIndex, value);	
		}
	}
	
	public virtual string DynamicIcon
	{
		get
		{
			return texturesList.Count > 0 && texturesList[0].mainTexture != null ? texturesList[0].mainTexture.name : null;
		}
		set
		{
			if (texturesList.Count > 0)
			{
				SetDynamicTexture(texturesList[0], value);
			}
		}
	}
	
	public virtual string SecondaryDynamicIcon
	{
		get
		{
			return texturesList.Count > 1 && texturesList[1].mainTexture != null ? texturesList[1].mainTexture.name : null;
		}
		set
		{
			if (texturesList.Count > 1)
			{
				SetDynamicTexture(texturesList[1], value);
			}
		}
	}
	
	/// <summary>
	/// Disabled takes priority; a real press, a forced press and hover all map to the pushed state.
	/// </summary>
	protected virtual int CurrentStateIndex
	{
		get
		{
			int stateIndex = DefaultStateIndex;
			if (IsDisabled)
			{
				stateIndex = DisabledStateIndex;
			}
			else if (IsPressed || IsForcedPressedState || bHilighted)
			{
				stateIndex = PushedStateIndex;
			}
			return stateIndex;
		}
	}
	
	/// <summary>
	/// The minimum number of labels Awake gives each phase.
	/// </summary>
	public override int GetLabelsCount()
	{
		return 3;
	}

	/// <summary>
	/// Returns null for an index outside the current phase's labels.
	/// </summary>
	public UILabel GetLabel(int index = 0)
	{
		if (curPhaseData == null)
		{
			curPhaseData = phasesList[curPhase];
		}

		if (index < 0 || index >= curPhaseData.Labels.Count)
		{
			return null;
		}

		return curPhaseData.Labels[index].label;
	}
	
	/// <summary>
	/// The index is not range-checked here. A label slot with no reference logs a warning and
	/// returns an empty string.
	/// </summary>
	public string GetText(int index)
	{
		UILabel label = curPhaseData.Labels[index].label;
		if (label == null)
		{
			Debug.LogWarning("Can't get text for label with index " + index + ", because label reference is not set.");
			return string.Empty;
		}
		return label.text;
	}
	
	/// <summary>
	/// Returns false only when the label reference is missing; otherwise the text is set and, for
	/// the primary label, the background may be resized.
	/// </summary>
	public bool SetText(int index, string text)
	{
		UILabel label = curPhaseData.Labels[index].label;
		if (label == null)
		{
			Debug.LogWarning("Can't set text for label with index " + index + ", because label reference is not set.");
			return false;
		}
		
		label.text = text;
		
		if (bAutoExtendBackground && index == PrimaryLabelIndex)
		{				
			UISprite backgroundSprite = spritesList[BackgroundSpriteIndex];
			
			// For example, with a baseline width of 200 and 120 px of text at Awake, the offset is
			// 80; new text printing at 151 gives 231, which is bumped to 232. That is an extension
			// of 32 with a half of 16. Text narrower than the original keeps the width at 200 and
			// the extension at 0.
			int newWidth = Mathf.RoundToInt(defaultBackgroundWidthOffset + label.printedSize.x);
			// Odd widths are rounded up to the next even number.
			if ((newWidth & 1) == 1)
			{
				++newWidth;
			}
			
			float extentionWidth = newWidth > defaultBackgroundWidth ? (newWidth - defaultBackgroundWidth) : 0;
			float halfExtentionWidth = extentionWidth * 0.5f;
			
			backgroundSprite.width = newWidth > defaultBackgroundWidth ? newWidth : defaultBackgroundWidth;

			if (backgroundSprite.IsCenteredPivot)
			{
				// Move the button right/left at halfExtentionWidth to save the straight back sprite position
				UI.RepositionX(this, xDefaultButtonPos + halfExtentionWidth, true);
			}
			else if (backgroundSprite.IsLeftMostPivot || backgroundSprite.IsRightMostPivot)
			{
				// Move the label right/left at halfExtentionWidth to save the straight rear end (left or right) sprite position
				additionalLabelOffsets[index].x = (backgroundSprite.IsLeftMostPivot ? halfExtentionWidth : -halfExtentionWidth);
				UI.RepositionX(label, defaultLabelOffsets[index].x + additionalLabelOffsets[index].x, true);
			}
			
			// The collider grows by the whole extension; for an edge pivot its center also moves
			// by half, toward the side that grows.
			if (BoxCollision != null)
			{
				if (Visible)
				{
					Vector2 boxSize = BoxCollision.size;
					boxSize.x = defaultBoxColliderSize.x + extentionWidth;
					BoxCollision.size = boxSize;
				}
				else
				{
					// Actual to restore when user switch on visibility
					actualBoxColliderSize.x = defaultBoxColliderSize.x + extentionWidth;
				}
				
				Vector2 boxCenter = BoxCollision.center;
				// The center is rebuilt from the Awake default each time, so repeated SetText
				// calls do not pile up shifts.
				boxCenter.x = defaultBoxColliderCenter.x;
				if (backgroundSprite.IsLeftMostPivot || backgroundSprite.IsRightMostPivot)
				{
					boxCenter.x += backgroundSprite.IsLeftMostPivot ? halfExtentionWidth : -halfExtentionWidth;
				}
				
				BoxCollision.center = boxCenter;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Replaces the baseline collider width that later auto-extension adds to; the height comes
	/// from the live size, or from the cached size when hidden.
	/// </summary>
	public void ChangeCollisionWidth(float newWidth)
	{
		if (BoxCollision != null)
		{
			defaultBoxColliderSize = Visible ? BoxCollision.size : actualBoxColliderSize;
			defaultBoxColliderSize.x = newWidth;
			if (Visible)
			{
				BoxCollision.size = defaultBoxColliderSize;
			}
			else
			{
				actualBoxColliderSize = defaultBoxColliderSize;
			}
		}
	}
	
	/// <summary>
	/// Pixel change in background width for a scale factor; for example, width 100 at factor 1.25
	/// gives 25.
	/// </summary>
	public float GetScaleWidthDelta(float widthScaleFactor)
	{
		float originalWidth = GetSprite(BackgroundSpriteIndex).width;
		return Mathf.Round(originalWidth * widthScaleFactor - originalWidth);
	}

	/// <summary>
	/// Same as above for height; for example, height 40 at factor 0.5 gives -20.
	/// </summary>
	public float GetScaleHeightDelta(float heightScaleFactor)
	{
		float originalWidth = GetSprite(BackgroundSpriteIndex).height;
		return Mathf.Round(originalWidth * heightScaleFactor - originalWidth);
	}
	
	/// <summary>
	/// Only sliced sprites are resized, while every texture is. The collider baseline is multiplied
	/// from its current size, so calling this twice compounds the scale.
	/// </summary>
	public void ScaleContents(float widthScaleFactor, float heightScaleFactor)
	{
		for (int i = 0; i < spritesList.Count; ++i)
		{
			UISprite sprite = spritesList[i];
			if (sprite.type != UISprite.Type.Sliced)
			{
				continue;	
			}

			UI.ScaleWidget(sprite, widthScaleFactor, heightScaleFactor);
		}
		
		for (int i = 0; i < texturesList.Count; ++i)
		{
			UI.ScaleWidget(texturesList[i], widthScaleFactor, heightScaleFactor);
		}
		
		if (BoxCollision != null)
		{
			defaultBoxColliderSize = Visible ? BoxCollision.size : actualBoxColliderSize;
			defaultBoxColliderSize.x *= widthScaleFactor;
			defaultBoxColliderSize.y *= heightScaleFactor;
			if (Visible)
			{
				BoxCollision.size = defaultBoxColliderSize;
			}
			else
			{
				actualBoxColliderSize = defaultBoxColliderSize;
			}
		}
	}

	/// <summary>
	/// Updates the baseline and, while hidden, the cached size; a visible live collider is left as
	/// it is until the next auto-extension.
	/// </summary>
	protected void changeDefaultBoxColliderWidth(float newWidth)
	{
		defaultBoxColliderSize.x = newWidth;
		if (!Visible)
		{
			actualBoxColliderSize.x = newWidth;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		// If this button is clonned, manual phase should be set as true, because
		// otherwise it will be overridden with a default phase value of 0
		if (!bManualPhaseSet)
		{
			curPhase = 0;
		}
		
		// Always leave at least one phase so phasesList[0] and phasesList[curPhase] can be read
		// below.
		if (phasesList == null)
		{
			phasesList = new List<CustomButtonPhaseData>(1);
		}
		
		if (phasesList.Count == 0)
		{
			phasesList.Add(new CustomButtonPhaseData());
		}
		
		// Guarantee that current amount of labels in each phase will not be lesser
		// than labels count in class implementation (custom buttons)
		for (int i = 0; i < phasesList.Count; ++i)
		{
			CustomButtonPhaseData phase = phasesList[i];
			// A phase that already has more labels gives a negative count, so nothing is added and
			// nothing is removed.
			int newLabelsCount = GetLabelsCount() - phase.Labels.Count;
			for (int j = 0; j < newLabelsCount; ++j)
			{
				phase.Labels.Add(new LabelData());
			}
		}
		
		if (curPhaseData == null)
		{
			curPhaseData = phasesList[curPhase];
		}
		
		if (bDynamicLayersMode)
		{
			for (int i = 0; i < texturesList.Count; ++i)
			{
				UITexture texture = texturesList[i];
				spritesOffsetsList.Add(new Vector2(texture.cachedTransform.localPosition.x, texture.cachedTransform.localPosition.y));
			}
		}
		else
		{
			for (int i = 0; i < spritesList.Count; ++i)
			{
				UISprite sprite = spritesList[i];
				spritesOffsetsList.Add(new Vector2(sprite.cachedTransform.localPosition.x, sprite.cachedTransform.localPosition.y));
			}
		}
		
		if (BoxCollision != null)
		{
			defaultBoxColliderSize   = BoxCollision.size;
			defaultBoxColliderCenter = BoxCollision.center;
		}		
		
		// Label baselines come from the first phase only, whatever the current phase is.
		CustomButtonPhaseData firstPhase = phasesList[0];
		defaultLabelOffsets = new Vector2[firstPhase.Labels.Count];
		additionalLabelOffsets = new Vector2[firstPhase.Labels.Count];
		
		// True here means no auto-extend baseline should be taken: either there are no sprites, or
		// the first label with a reference has already set it.
		bool bSpriteAvailable = spritesList.Count == 0;
		for (int i = 0; i < firstPhase.Labels.Count; ++i)
		{
			UILabel label = firstPhase.Labels[i].label;
			if (label != null)
			{
				Vector3 labelPos = label.cachedTransform.localPosition;
				defaultLabelOffsets[i] = new Vector2(labelPos.x, labelPos.y);
				additionalLabelOffsets[i] = Vector2.zero;
				
				if (bAutoExtendBackground && !bSpriteAvailable)
				{			
					defaultBackgroundWidth = spritesList[BackgroundSpriteIndex].width;
					// For example, a 200 px background around 120 px of text keeps 80 px of
					// padding when SetText changes the text.
					defaultBackgroundWidthOffset = defaultBackgroundWidth - label.printedSize.x;
					xDefaultButtonPos = CachedTransform.localPosition.x;

					bSpriteAvailable = true; // responsility for extanding of the main background sprite, rearward, forward or both, is laid on a programmer
				}
			}
		}
		// The first sync applies the state look and label aliases before any input arrives.
		synchronizeState();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();

		for (int i = 0; i < texturesList.Count; ++i)
		{
			// Each dynamic texture is unloaded, and the static references are cleared so they do
			// not point at a destroyed button.
			UITexturesManager.Unload(texturesList[i]);
		}
		
		if (IsPressed)
		{
			CurrentPressedButtons.Remove(this);	
		}
		
		if (CurrentHilightedButton == this)
		{
			CurrentHilightedButton = null;	
		}
	}
	
	/// <summary>
	/// Any pushed, disabled or custom name left null falls back to the normal name. The look is
	/// resynced only when at least one list actually changed.
	/// </summary>
	public bool SetSpritesForLayer(int layer, string normal, string pushed = null, string disabled = null, string custom = null, string additional = null)
	{
		bool result = SetSpritesForLayer(layer, normal, ref curPhaseData.DefaultSpriteNames);
		result |= SetSpritesForLayer(layer, pushed != null ? pushed : normal, ref curPhaseData.PushedSpriteNames);
		result |= SetSpritesForLayer(layer, disabled != null ? disabled : normal, ref curPhaseData.DisabledSpriteNames);
		result |= SetSpritesForLayer(layer, custom != null ? custom : normal, ref curPhaseData.CustomSpriteNames);
		if (result)
		{
			synchronizeState();
			updateSpriteNames();
		}
		return result;
	}
	
	/// <summary>
	/// Layers beyond the list length are ignored and return false. A null name is stored as the
	/// literal "dummy".
	/// </summary>
	private bool SetSpritesForLayer(int layer, string spriteName, ref List<string> spriteNamesList)
	{
		if (layer < spriteNamesList.Count)
		{
			string newSpriteName = (spriteName != null) ? spriteName : "dummy";
			if (spriteNamesList[layer] != newSpriteName)
			{
				spriteNamesList[layer] = newSpriteName;
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// For example, with DynamicIconSubFolder "Icons", the name "sword" loads from "/Icons/sword".
	/// A name matching the current texture is not reloaded, and a null or empty name unloads the
	/// texture.
	/// </summary>
	public void SetDynamicTexture(UITexture texture, string textureName)
	{
		if (textureName != null && textureName.Length > 0)
		{
			if (texture.mainTexture == null || texture.mainTexture.name != textureName)
			{
				string path = "/";
				if (DynamicIconSubFolder.Length > 0)
				{
					path += DynamicIconSubFolder + "/";
				}
				UI.LoadDynamicTexture(texture, path + textureName);
			}
		}
		else if (textureName == null || textureName.Length == 0)
		{
			UITexturesManager.Unload(texture);
		}
	}

	/// <summary>
	/// Only the upper bound is checked; a layer past the end returns null.
	/// </summary>
	public UISprite GetSprite(int layer = 0)
	{
		return layer < spritesList.Count ? spritesList[layer] : null;
	}
	
	public UITexture GetTexture(int index = 0)
	{
		return index < texturesList.Count ? texturesList[index] : null;
	}
	
	/// <summary>
	/// Returns -1 for a layer with no sprite.
	/// </summary>
	public int GetLayerDepth(int layer)
	{
		return layer < spritesList.Count ? spritesList[layer].depth : -1; 
	}
	
	public void SetLayerDepth(int layer, int depth)
	{
		if (layer < spritesList.Count)
		{
			spritesList[layer].depth = depth;
		}
	}
	
	private void updateSpriteNames()
	{
		if (bDynamicLayersMode)
		{
			for(int i = 0; i < texturesList.Count; ++i)
			{
				onTextureNameUpdate(texturesList[i], i);
			}
		}
		else
		{
			for (int i = 0; i < spritesList.Count; ++i)
			{
				onSpriteNameUpdate(spritesList[i], i);
			}
		}
	}
	
	/// <summary>
	/// Priority runs disabled, then pushed (pressed, forced or hovered), then default. When the
	/// chosen state's name list is too short, that branch is skipped and the previous sprite name
	/// stays.
	/// </summary>
	protected virtual void onSpriteNameUpdate(UISprite sprite, int layer)
	{
		Color      stateColor  = Color.white;
		Vector2    stateOffset = Vector2.zero;

		if (IsDisabled && layer < curPhaseData.DisabledSpriteNames.Count)
		{
			sprite.spriteName = curPhaseData.DisabledSpriteNames[layer];
			stateColor        = UseStateColors  && layer < curPhaseData.DefaultStateColors.Count  ? curPhaseData.DisabledStateColors[layer]  : stateColor;
			if (UseStateOffsets && layer < curPhaseData.DisabledStateOffsets.Count)
			{
				stateOffset = curPhaseData.DisabledStateOffsets[layer];
			}
		}
		else
		{
			if ((IsPressed || IsForcedPressedState || bHilighted) && layer < curPhaseData.PushedSpriteNames.Count)
			{
				sprite.spriteName = curPhaseData.PushedSpriteNames[layer];
				stateColor        = UseStateColors  && layer < curPhaseData.DefaultStateColors.Count  ? curPhaseData.PushedStateColors[layer]  : stateColor;
				if (UseStateOffsets && layer < curPhaseData.PushedStateOffsets.Count)
				{
					stateOffset = curPhaseData.PushedStateOffsets[layer];
				}
			}
			else if (!IsPressed && layer < curPhaseData.DefaultSpriteNames.Count)
			{
				sprite.spriteName = curPhaseData.DefaultSpriteNames[layer];
				stateColor        = UseStateColors  && layer < curPhaseData.DefaultStateColors.Count  ? curPhaseData.DefaultStateColors[layer]  : stateColor;
				if (UseStateOffsets && layer < curPhaseData.DefaultStateOffsets.Count)
				{
					stateOffset = curPhaseData.DefaultStateOffsets[layer];
				}
			}
		}

		if (bChangeAlphaWhenHilighted)
		{
			sprite.alpha = bHilighted ? 0.5f : 1;
		}
		
		sprite.MakePixelPerfect();
		if (UseStateColors)
		{
			// The state color is applied with the sprite's current alpha kept, so Alpha and hover
			// alpha survive.
			sprite.SetColor(stateColor.r, stateColor.g, stateColor.b, sprite.alpha);
		}
		
		// The position is reset from the Awake base each sync, so a state offset is applied once
		// rather than added again.
		if (UseStateOffsets && layer < spritesOffsetsList.Count)
		{
			Vector2 offset = spritesOffsetsList[layer];
			UI.RepositionXY(sprite, offset.x + stateOffset.x, offset.y + stateOffset.y, true);
		}
	}
	
	/// <summary>
	/// Mirrors onSpriteNameUpdate for texture layers, treating the sprite-name lists as texture
	/// names; there is no hover alpha here.
	/// </summary>
	protected virtual void onTextureNameUpdate(UITexture texture, int layer)
	{
		Color      stateColor  = Color.white;
		Vector2    stateOffset = Vector2.zero;

		if (IsDisabled && layer < curPhaseData.DisabledSpriteNames.Count)
		{
			SetDynamicTexture (texture, curPhaseData.DisabledSpriteNames[layer]);
			stateColor        = UseStateColors  && layer < curPhaseData.DefaultStateColors.Count  ? curPhaseData.DisabledStateColors[layer]  : stateColor;
			if (UseStateOffsets && layer < curPhaseData.DisabledStateOffsets.Count)
			{
				stateOffset = curPhaseData.DisabledStateOffsets[layer];
			}
		}
		else
		{
			if ((IsPressed || IsForcedPressedState || bHilighted) && layer < curPhaseData.PushedSpriteNames.Count)
			{
				SetDynamicTexture (texture, curPhaseData.PushedSpriteNames[layer]);
				stateColor        = UseStateColors  && layer < curPhaseData.DefaultStateColors.Count  ? curPhaseData.PushedStateColors[layer]  : stateColor;
				if (UseStateOffsets && layer < curPhaseData.PushedStateOffsets.Count)
				{
					stateOffset = curPhaseData.PushedStateOffsets[layer];
				}
			}
			else if (!IsPressed && layer < curPhaseData.DefaultSpriteNames.Count)
			{
				SetDynamicTexture (texture, curPhaseData.DefaultSpriteNames[layer]);
				stateColor        = UseStateColors  && layer < curPhaseData.DefaultStateColors.Count  ? curPhaseData.DefaultStateColors[layer]  : stateColor;
				if (UseStateOffsets && layer < curPhaseData.DefaultStateOffsets.Count)
				{
					stateOffset = curPhaseData.DefaultStateOffsets[layer];
				}
			}
		}
		
		if (UseStateColors)
		{
			texture.SetColor(stateColor.r, stateColor.g, stateColor.b, texture.alpha);
		}
		
		if (UseStateOffsets && layer < spritesOffsetsList.Count)
		{
			Vector2 offset = spritesOffsetsList[layer];
			UI.RepositionXY(texture, offset.x + stateOffset.x, offset.y + stateOffset.y, true);
		}
	}
	
	protected virtual void onPhaseChange()
	{
		synchronizeState();
	}
	
	protected virtual void Update()
	{
		// Hover counts only when the pointer is over this GameObject and no other button holds the
		// hover slot.
		bool isHilightedNow = CachedGameObject == UICamera.hoveredObject && (CurrentHilightedButton == null || CurrentHilightedButton == this);
		if (isHilightedNow && !IsDisabled && IsClickable && Visible)
		{
			bHilighted = true;
			// While hover lasts, this resync runs every frame; on leaving, the look resyncs once
			// and the slot is freed.
			synchronizeState();
			CurrentHilightedButton = this;
		}
		else if (bHilighted)
		{
			bHilighted = false;
			synchronizeState();
			if (CurrentHilightedButton == this)
			{
				CurrentHilightedButton = null;	
			}
		}
	}
	
	/// <summary>
	/// Clears the press and resyncs without calling onPressAction.
	/// </summary>
	public void UnPress()
	{
		IsPressed = false;
		for(int i = 0; i < CurrentPressedButtons.size; ++i)
		{
			UICustomButton btn = CurrentPressedButtons.buffer[i];
			if (btn == this)
			{
				CurrentPressedButtons.RemoveAt(i);
				break;
			}
		}
		
		synchronizeState();
	}
	
	protected override void onInputBlockingChanged()
	{
		// When input becomes unblocked, a press held from before is dropped.
		if (!IsInputBlocked && CurrentPressedButtons.Contains(this))
		{
			UnPress();
		}
	}
	
	public override void onPressUpWhenBlocked()
	{
		if (CurrentPressedButtons.Contains(this))
		{
			UnPress();
		}
	}
	
	/// <summary>
	/// Only left-button events are handled. A release with no recorded press, such as one that
	/// began while disabled, is ignored, and disabled presses go only to onDisabledPressAction.
	/// </summary>
	public override void onPress(bool bPressed)
	{
		if (UICamera.currentKey != KeyCode.Mouse0)
		{
			return;
		}

		if (IsDisabled || !IsClickable || (!bPressed && !CurrentPressedButtons.Contains(this)))
		{
			if (IsDisabled && onDisabledPressAction != null)
			{
				onDisabledPressAction(this, bPressed);
			}
			return;
		}
		
		IsPressed = bPressed;
		if (bPressed && !CurrentPressedButtons.Contains(this))
		{
			CurrentPressedButtons.Add(this);
		}
		else if (!bPressed)
		{
			for(int i = 0; i < CurrentPressedButtons.size; ++i)
			{
				UICustomButton btn = CurrentPressedButtons.buffer[i];
				if (btn == this)
				{
					CurrentPressedButtons.RemoveAt(i);
					break;
				}
			}
		}
		
		// The look syncs before onPressAction, so the handler already sees the updated state.
		synchronizeState();
		
		if (onPressAction != null)
		{
			onPressAction(this, bPressed);
		}
	}
	
	public override void onClick()
	{
		// The right button raises only onRightClickAction, and only when clickable and enabled;
		// other buttons besides the left are ignored.
		if (UICamera.currentKey != KeyCode.Mouse0)
		{
			if (onRightClickAction != null && UICamera.currentKey == KeyCode.Mouse1 && IsClickable && !IsDisabled)
			{
				onRightClickAction(this);
			}
			return;
		}
		
		// The base handler runs for every left click, including disabled ones.
		base.onClick();
		
		if (IsClickable && !IsDisabled)
		{
			if (onClickAction != null)
			{
				onClickAction(this);
			}
		}
		else if (IsClickable && IsDisabled && onDisabledClickAction != null)
		{
			onDisabledClickAction(this);
		}
	}
	
	public override void onDoubleClick()
	{
		if (UICamera.currentKey != KeyCode.Mouse0)
		{
			return;
		}
		
		if (IsClickable && !IsDisabled && onDoubleClickAction != null)
		{
			onDoubleClickAction(this);
		}
	}
	
	/// <summary>
	/// Each label takes the font alias for the current state. Labels with a non-zero
	/// PressedStateOffset are repositioned: for example, base (0,5), an extension shift of 16 and a
	/// pressed offset (1,-2) give (17,3) while pressed and (16,5) otherwise.
	/// </summary>
	public void ApplyAliases()
	{
		for (int i = 0; i < curPhaseData.Labels.Count; ++i)
		{
			LabelData labelData = curPhaseData.Labels[i];
			if (labelData.label == null)
			{
				continue;
			}
			
			UIFontAlias fontAlias = labelData.Aliases[CurrentStateIndex];
			if (fontAlias != null)
			{
				fontAlias.ApplyToLabel(labelData.label);
			}
			
			if (labelData.PressedStateOffset != Vector2.zero && defaultLabelOffsets != null && i < defaultLabelOffsets.Length)
			{
				Vector2 defaultLabelOffset = defaultLabelOffsets[i] + additionalLabelOffsets[i];
				if (isLabelOffsetNeeded())
				{
					defaultLabelOffset += labelData.PressedStateOffset;
				}
				UI.RepositionXY(labelData.label, defaultLabelOffset.x, defaultLabelOffset.y, true);
			}
		}
	}
	
	/// <summary>
	/// Only a real press moves labels; hover and forced press do not, unless a subclass overrides
	/// this.
	/// </summary>
	protected virtual bool isLabelOffsetNeeded()
	{
		return IsPressed;
	}
	
	/// <summary>
	/// Layers are updated before label aliases and positions.
	/// </summary>
	protected virtual void synchronizeState()
	{
		updateSpriteNames();
		ApplyAliases();
	}
}
