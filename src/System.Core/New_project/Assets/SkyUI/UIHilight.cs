/*
 * Places a quest-guidance arrow beside one HUD control, chosen by element type, and removes it
 * when that control is clicked, becomes invisible or a timeout passes. AddToScene resolves the
 * target into the static linkedControl, then creates the arrow and moves it next to the control.
 * It offsets and rotates the arrow from the control's size and hooks the control's events. The
 * static Instance tracks one arrow; cleanup unhooks the events, unloads the arrow texture and
 * clears Instance. Update handles the timeout and optional texture scaling every frame, including
 * in edit mode.
 */
using UnityEngine;

/// <summary>
/// Quest navigation UI arrow. Points to specific UI elements.
/// </summary>
[ExecuteInEditMode]
public class UIHilight : CachedMonoBehaviour
{
  public static UIHilight Instance   { get; private set; }
  /// <summary>
  /// Static target shared with cleanup: onSelfDestruct unhooks the handlers from it and clears it.
  /// </summary>
  private static UIControl linkedControl = null;

  public UITexture DynamicTexture;

  /// <summary>
  /// Extra gap between the control's edge and the arrow's edge, in the same local units as the
  /// control's position.
  /// </summary>
  public float                            AdditionalOffset;
  [SerializeField, HideInInspector] public QuestTaskDescriptor.UIHilightedElementTypes HilightedElementType;
  /// <summary>
  /// -1 means no scaling. Any other value makes Update resize the texture from its loaded size.
  /// </summary>
  [HideInInspector, SerializeField]       public float TextureScaleFactor = -1f;

  /// <summary>
  /// Time.time at which Update removes the arrow; 0 means no timeout.
  /// </summary>
  private float deathTime;
  private Vector2 defaultDynamicTextureSize = Vector2.zero;
  
  /// <param name="targetID">ID specific UI element thar requires explicit identification, e.g. individual belt slot.</param>
  public static bool AddToScene(QuestTaskDescriptor.UIHilightedElementTypes hilightedElementType, QuestTaskDescriptor.UIHilightTypes hilightType, int targetID, float timeout)
  {
    bool hilightPositionIsLocal = false;
    
    // These five types return false at once, before the lookup below and before any arrow is
    // created.
    switch (hilightedElementType)
    {
      case QuestTaskDescriptor.UIHilightedElementTypes.HUD_FIRE_BUTTON:
      case QuestTaskDescriptor.UIHilightedElementTypes.HUD_FIRST_CAMPFIRE_FUEL_BUTTON:
      case QuestTaskDescriptor.UIHilightedElementTypes.HUD_FIRST_CRAFT_SHORTCUT:
      case QuestTaskDescriptor.UIHilightedElementTypes.HUD_FIRST_FILLED_BELT_SLOT:
      case QuestTaskDescriptor.UIHilightedElementTypes.HUD_THROW_BUTTON:
        return false;
    }
    
    // Cleared so the null check after the lookup reflects only this call.
    linkedControl = null;
    
    // Each case sets a target only when the HUD exists and the control is present or visible.
    // Settings, tasks and unknown types leave it null and fail below. Only the recipes button asks
    // for the depth adjustment.
    switch (hilightedElementType)
    {
      case QuestTaskDescriptor.UIHilightedElementTypes.HUD_FIRE_BUTTON:
        if (HUD.Instance != null && HUD.Instance.FireButton.Visible) linkedControl = HUD.Instance.FireButton;
      break;
      case QuestTaskDescriptor.UIHilightedElementTypes.HUD_FIRST_BELT_SLOT:
        if (HUD.Instance != null)
        {
          UIBeltButton btn = HUD.Instance.GetSlotButton(0);
          if (btn != null && btn.Visible) linkedControl = btn;
        }
      break;
      case QuestTaskDescriptor.UIHilightedElementTypes.HUD_FIRST_CRAFT_SHORTCUT:
        if (HUD.Instance != null)
        {
          UICustomButton btn = HUD.Instance.GetFirstVisbileShortcutButton();
          if (btn != null) linkedControl = btn;
        }
      break;
      case QuestTaskDescriptor.UIHilightedElementTypes.HUD_FIRST_FILLED_BELT_SLOT:
        if (HUD.Instance != null)
        {
          UIBeltButton btn = HUD.Instance.GetFirstFilledSlotButton();
          if (btn != null) linkedControl = btn;
        }
      break;
      case QuestTaskDescriptor.UIHilightedElementTypes.HUD_FIRST_CAMPFIRE_FUEL_BUTTON:
        if (HUD.Instance != null)
        {
          UICustomButton btn = HUD.Instance.GetFirstVisbileCampfireFuelButton();
          if (btn != null) linkedControl = btn;
        }
      break;
      case QuestTaskDescriptor.UIHilightedElementTypes.HUD_INVENTORY_BUTTON:
        if (HUD.Instance != null && HUD.Instance.InventoryButton.Visible) linkedControl = HUD.Instance.InventoryButton;
      break;
      case QuestTaskDescriptor.UIHilightedElementTypes.HUD_QUEST_SELECTOR:
        if (HUD.Instance != null && HUD.Instance.ActiveTaskCheckButton.Visible) linkedControl = HUD.Instance.ActiveTaskCheckButton;
      break;
      case QuestTaskDescriptor.UIHilightedElementTypes.HUD_RECIPES_BUTTON:
        if (HUD.Instance != null && HUD.Instance.StoreButton.Visible)
        {
          linkedControl = HUD.Instance.StoreButton;
          hilightPositionIsLocal = true;
        }
      break;
      case QuestTaskDescriptor.UIHilightedElementTypes.HUD_SETTINGS_BUTTON:
      break;
      case QuestTaskDescriptor.UIHilightedElementTypes.HUD_TARGET_BELT_SLOT:
        if (HUD.Instance != null)
        {
          UICustomButton btn = HUD.Instance.GetSpecificSlotButton(targetID);
          if (btn != null) linkedControl = btn;
        }
      break;
      case QuestTaskDescriptor.UIHilightedElementTypes.HUD_TASKS_BUTTON:
      break;
      case QuestTaskDescriptor.UIHilightedElementTypes.HUD_THROW_BUTTON:
        if (HUD.Instance != null && HUD.Instance.ThrowableButtons[0].Visible) linkedControl = HUD.Instance.ThrowableButtons[0];
      break;
      default:
      break;
    }
    
    if (linkedControl == null)
    {
        Debug.LogError("Can't hilight UI element " + hilightedElementType + ", because it is not available!");
        return false;
    }
    
    // Reparenting to the control's parent puts the arrow in the control's local space, which the
    // localPosition maths below relies on.
    Instance = UI.AddUIObject<UIHilight>(UICamera.list[0].CachedGameObject, "UI/Global/UIHilight");
    Instance.CachedTransform.parent = linkedControl.CachedTransform.parent;
    Instance.HilightedElementType = hilightedElementType;

    // The control's size comes from its BoxCollider2D, otherwise from its first sprite scaled by
    // its local scale. If neither exists, the size stays 0 by 0 and the arrow is offset only by
    // its own half-size plus AdditionalOffset.
    BoxCollider2D box = linkedControl.BoxCollision;
    float linkedControlWidth = 0f;
    float linkedControlHeight = 0f;
    if (box != null)
    {
      linkedControlWidth = box.size.x;
      linkedControlHeight = box.size.y;
    }
    else
    {
      UICustomButton btn = linkedControl as UICustomButton;
      if (btn != null)
      {
        UISprite sp = btn.GetSprite(0);
        linkedControlWidth  = sp.width  * linkedControl.CachedTransform.localScale.x;
        linkedControlHeight = sp.height * linkedControl.CachedTransform.localScale.y;
      }
    }
    
    Vector2 hilightSize = new Vector2(Instance.DynamicTexture.width, Instance.DynamicTexture.height);
    
    float hilightX = linkedControl.CachedTransform.localPosition.x;
    float hilightY = linkedControl.CachedTransform.localPosition.y;
    float hilightRotation = 0f;
    // The offset along one axis is half the control plus half the arrow plus AdditionalOffset. For
    // RIGHT with a 100-wide control, a 40-wide arrow and an offset of 10, x grows by 50 + 20 + 10
    // = 80 and the arrow turns 90 degrees. TOP and BOTTOM cancel the depth adjustment.
    switch (hilightType)
    {
      case QuestTaskDescriptor.UIHilightTypes.BOTTOM:
        hilightY -= linkedControlHeight * 0.5f + hilightSize.y * 0.5f + Instance.AdditionalOffset;
        hilightPositionIsLocal = false;
        break;
      case QuestTaskDescriptor.UIHilightTypes.LEFT:
        hilightX -= linkedControlWidth * 0.5f + hilightSize.x * 0.5f + Instance.AdditionalOffset;
        hilightRotation = -90f;
        break;
      case QuestTaskDescriptor.UIHilightTypes.RIGHT:
        hilightX += linkedControlWidth * 0.5f + hilightSize.x * 0.5f + Instance.AdditionalOffset;
        hilightRotation = 90f;
        break;
      case QuestTaskDescriptor.UIHilightTypes.TOP:
        hilightY += linkedControlHeight * 0.5f + hilightSize.y * 0.5f + Instance.AdditionalOffset;
        hilightPositionIsLocal = false;
        hilightRotation = 180f;
        break;
      default:
        break;
    }

    if (hilightPositionIsLocal)
    {
      // Lifts this arrow's UIPanel one depth above the panel of the control's first widget, so the
      // arrow draws over the control.
      UIWidget w = linkedControl.GetComponentInChildren<UIWidget>();
      if (w != null && w.panel != null)
      {
        UIPanel ownPanel = Instance.GetComponent<UIPanel>();
        ownPanel.depth = w.panel.depth + 1;
      }
      else
      {
        Debug.LogWarning("Failed to calculate UI highlight depth");
      }
    }

    Instance.CachedTransform.RepositionXY(hilightX, hilightY, true);
    Instance.CachedTransform.SetRotationZ(hilightRotation);
    
    linkedControl.OnClicked += Instance.onLinkedControlClick;
    linkedControl.OnBecameInvisible += Instance.onLinkedControlBecameInvisible;
    
    // A timeout of zero or less leaves deathTime at 0, so the arrow is never removed
    // automatically.
    if (timeout > 0f) Instance.deathTime = Time.time + timeout;

    return true;
  }

  public static void RemoveFromScene()
  {
    if (Instance == null) return;

    // The GameObject is read first because onSelfDestruct clears Instance.
    GameObject go = Instance.CachedGameObject;
    Instance.onSelfDestruct();
    Destroy(go);
  }

  private void onLinkedControlClick()
  {
    RemoveFromScene();
  }

  private void onLinkedControlBecameInvisible()
  {
    RemoveFromScene();
  }

  private void Awake()
  {
    UI.LoadDynamicTexture(DynamicTexture, "/HUD/HilightArrow");
    // Baseline size for TextureScaleFactor, taken after the texture is loaded.
    defaultDynamicTextureSize = new Vector2(DynamicTexture.width, DynamicTexture.height);
  }
  
  private void Update()
  {
    if (deathTime != 0f && Time.time >= deathTime)
    {
      // Reset before removal so the timeout fires only once.
      deathTime = 0f;
      RemoveFromScene();
    }

    if (TextureScaleFactor != -1f)
    {
      // Scales from the stored baseline rather than the current size, so the result does not
      // compound. A 64 by 32 texture with factor 1.5 stays 96 by 48 every frame.
      DynamicTexture.width = Mathf.RoundToInt(defaultDynamicTextureSize.x * TextureScaleFactor);
      DynamicTexture.height = Mathf.RoundToInt(defaultDynamicTextureSize.y * TextureScaleFactor);
    }
  }
  
  private void OnDestroy()
  {
    onSelfDestruct();
  }
  
  private void onSelfDestruct()
  {
    // Only the current Instance unhooks and clears the shared linkedControl; the texture is
    // unloaded either way.
    if (Instance == this && linkedControl != null)
    {
      linkedControl.OnClicked -= Instance.onLinkedControlClick;
      linkedControl.OnBecameInvisible -= Instance.onLinkedControlBecameInvisible;
      linkedControl = null;
    }
      
    UITexturesManager.Unload(DynamicTexture);

    if (Instance == this) Instance = null;
  }
}
