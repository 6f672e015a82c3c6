using System.Collections.Generic;

/// <summary>
/// Class representing a window with mobs characteristics
/// </summary>
public class MobInfoWindow : UIWindow
{
    #region Inspector variables

    /// <summary>
    /// Mob ID for this window is set explicitly when window is opened
    /// </summary>
    public static int MobID = -1;

    /// <summary>
    /// Mob characterisitcs group
    /// </summary>
    public UIControlsGroup CharacteristicsGroup;

    /// <summary>
    /// Close button
    /// </summary>
    public UICustomButton CloseButton;

    /// <summary>
    /// Background of the window
    /// </summary>
    public UISprite Hilight;

    /// <summary>
    /// Sprite background of a characteristics table
    /// </summary>
    public UISprite TableBackground;

    /// <summary>
    /// Sprite background of a header of characteristics table
    /// </summary>
    public UISprite TableHeader;

    /// <summary>
    /// Mob background texture
    /// </summary>
    public UITexture MobBackgroundTexture;

    /// <summary>
    /// Mob icon texture
    /// </summary>
    public UITexture MobIconTexture;

    /// <summary>
    /// Header label
    /// </summary>
    public UILabel HeaderLabel;

    /// <summary>
    /// Table header label
    /// </summary>
    public UILabel CharacteristicsLabel;

    /// <summary>
    /// Mob title label
    /// </summary>
    public UILabel MobTitleLabel;

    /// <summary>
    /// Characteristic prefab
    /// </summary>
    public UnityEngine.GameObject CharacteristicPrefab;

    #endregion
    #region Prefab variables

    /// <summary>
    /// x fix
    /// </summary>
    public float xRightAlignedCharacteristicPos;

    #endregion

    #region Variables

    /// <summary>
    /// List of characteristics
    /// </summary>
    BetterList<UICharacteristic> characteristicsList = new BetterList<UICharacteristic>();

    /// <summary>
    /// Hilight collision area
    /// </summary>
    UnityEngine.BoxCollider2D BoxCollision;

    /// <summary>
    /// Mob descriptor
    /// </summary>
    MonsterDescription mobDescriptor;

    #endregion

    #region Callbacks

    /// <summary>
    /// On close action
    /// </summary>
    public static System.Action OnClosed;

    #endregion

    #region UI overrides

    /// <summary>
    /// Called when object is initialised
    /// </summary>
    protected override void Awake()
    {
        // Call base
        base.Awake();

        // Resize hilight
        Hilight.width = UIRoot.Root.activeWidth;
        // The collider below is sized from these values, so the hilight must cover the full active
        // UI root before it is resized.
        Hilight.height = UIRoot.Root.activeHeight;

        // Get collision area
        BoxCollision = GetComponent<UnityEngine.BoxCollider2D>();

        // Resize collision area
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        // Assign close button callback
        CloseButton.onClickAction = onCloseButtonClick;

        // Update header
        HeaderLabel.text = Locale.Instance.Get("UI/MobInfo/Title");

        // Update characteristics header
        CharacteristicsLabel.text = Locale.Instance.Get("UI/Laboratory/Table/Characteristics");

        // Update title
        MobTitleLabel.text = Locale.Instance.Get("ID/" + MobIdentifiers.S.GetValue(MobID));

        // Load mob background
        UI.LoadDynamicTexture(MobBackgroundTexture, "/Tasks/kill_task_bg");

        // Get mob descriptor
        mobDescriptor = MonstersDescriptions.S.GetMonsterByID(MobID);

        // The descriptor is null when MobID matches no monster. The icon is then left unloaded,
        // and Start adds no table rows.
        if (mobDescriptor != null)
        {
            // An empty IconName skips the icon load, leaving MobIconTexture without a texture.
            if (mobDescriptor.IconName.Length > 0)
            {
                // Load mob icon texture
                UI.LoadDynamicTexture(MobIconTexture, "/Mobs/" + mobDescriptor.IconName);
            }
        }
    }

    /// <summary>
    /// Runs after Awake, which sets mobDescriptor. Without a descriptor the characteristics table
    /// stays empty.
    /// </summary>
    void Start()
    {
        if (mobDescriptor == null)
            return;

        // attack range
        string attackRange = mobDescriptor.AttackRange.GetValue(GameClient.player.Account.Level, GameClient.S.SceneStartTime).ToString();
        // Every stat is evaluated for the player's account level and the scene start time, so
        // values stay fixed while the window is open.
        string damage = mobDescriptor.Damage.GetValue(GameClient.player.Account.Level, GameClient.S.SceneStartTime).ToString();
        string hitPoints = mobDescriptor.HitPoints.GetValue(GameClient.player.Account.Level, GameClient.S.SceneStartTime).ToString();

        // Falls back to GameModes.NONE when the map has no entry for the current mode. The lookup
        // below then needs a NONE entry.
        var gameMode = mobDescriptor.SkillPointsMap.ContainsKey(GlobalPlayerData.S.CurrentGameMode) ? GlobalPlayerData.S.CurrentGameMode : GameModes.NONE;
        string scorePoints = mobDescriptor.SkillPointsMap[gameMode].ToString();

        string hearingRange = "";
        float range = mobDescriptor.HearingMult.GetValue(GameClient.player.Account.Level, GameClient.S.SceneStartTime);
        // Exactly 1 counts as average. For example, 0.8 shows Low and 1.2 shows High.
        if (range < 1)
            hearingRange = Locale.Instance.Get("UI/MobCharacteristics/HearingType/Low");
        else if (range > 1)
            hearingRange = Locale.Instance.Get("UI/MobCharacteristics/HearingType/High");
        else
            hearingRange = Locale.Instance.Get("UI/MobCharacteristics/HearingType/Average");

        addCharachteristic("UI/MobCharacteristics/AttackRange", attackRange, false);
        // Only the hearing row passes true: its value is a localized word rather than a number, so
        // it is right-aligned.
        addCharachteristic("UI/MobCharacteristics/HearingType", hearingRange, true);
        addCharachteristic("UI/MobCharacteristics/Damage", damage, false);
        addCharachteristic("UI/MobCharacteristics/HitPoints", hitPoints, false);
        addCharachteristic("UI/SkillPoints", scorePoints, false);

        // Resistance rows come after the five fixed rows above.
        foreach (var dam in mobDescriptor.DamageMods)
        {
            string localizationKey = "UI/MobCharacteristics/Resists/" + dam.Key.ToString() + "Resistance";
            string value = dam.Value.GetValue(GameClient.player.Account.Level, GameClient.S.SceneStartTime).ToString();

            addCharachteristic(localizationKey, value, false);

            // Checked after adding, so the window holds at most 8 rows: the 5 fixed rows plus up
            // to 3 resistances. Adding a fixed row leaves room for one fewer resistance.
            if (characteristicsList.size >= 8) // maximum amount of elements in widow
                break;
        }

        // Reposition once, after every row has been added.
        CharacteristicsGroup.Reposition(true);
    }

    void addCharachteristic(string localizationKey, string value, bool bWideValue)
    {
        UICharacteristic control = UI.AddUIObject<UICharacteristic>(CharacteristicsGroup.CachedGameObject, CharacteristicPrefab);

        // Update name
        control.NameLabel.text = Locale.Instance.Get(localizationKey);

        // Update value
        control.ValueLabel.text = value;

        // Clear old value
        control.OldValueLabel.text = string.Empty;

        // Hide arrow icon
        control.ArrowIcon.Visible = false;

        // The pivot is set before RepositionX so that xRightAlignedCharacteristicPos positions the
        // label's right edge.
        if (bWideValue)
        {
            // change pivot point to right
            control.ValueLabel.pivot = UIWidget.Pivot.Right;

            // move it to the right side of background
            UI.RepositionX(control.ValueLabel, xRightAlignedCharacteristicPos, true);
        }

        characteristicsList.Add(control);
    }

    /// <summary>
    /// Called when object is being destroyed
    /// </summary>
    protected override void OnDestroy()
    {
        // Call base
        base.OnDestroy();

        // Unload dynamic resources
        UITexturesManager.Unload(MobBackgroundTexture);
        // Both dynamic textures were loaded by this window, so it unloads them here.
        UITexturesManager.Unload(MobIconTexture);

        // Reset static properties
        MobID = -1;
    }

    /// <summary>
    /// Close button callback
    /// </summary>
    /// <param name="button">Button</param>
    void onCloseButtonClick(UICustomButton button)
    {
        // Close window
        Close(UIWindow.AnimationTypes.FADE_AND_SCALE);
    }

    /// <summary>
    /// Called when screen resolution is changed
    /// </summary>
    protected override void onScreenResize()
    {
        // Resize hilight
        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;

        // Resize collison area
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        // Call base 
        base.onScreenResize();
    }

    /// <summary>
    /// Close window
    /// </summary>
    public override void Close(UIWindow.AnimationTypes animationType)
    {
        // Assign on close callback
        if (OnClosed != null)
        {
            // OnClosed is handed to the manager to run when the closing animation ends. It is
            // cleared so it fires once and does not carry over to the next opening.
            UIWindowsManager.OnAnimationsEnd = OnClosed;
            OnClosed = null;
        }

        // Call base
        base.Close(animationType);
    }

    #endregion
}
