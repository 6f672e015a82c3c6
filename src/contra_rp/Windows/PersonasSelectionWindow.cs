using UnityEngine;

/// <summary>
/// Class representing personas selection window
/// </summary>
public class PersonaSelectionWindow : UIWindow
{
    #region Inspector variables

    #region Buttons

    /// <summary>
    /// Close button
    /// </summary>
    public UICustomButton CloseButton;

    /// <summary>
    /// Confirmation button
    /// </summary>
    public UICustomButton ConfirmationButton;

    #endregion

    /// <summary>
    /// Personas list view
    /// </summary>
    public UIListView PersonasListView;

    /// <summary>
    /// Window header
    /// </summary>
    public UISprite Header;

    /// <summary>
    /// Hilight
    /// </summary>
    public UISprite Hilight;

    /// <summary>
    /// Header label
    /// </summary>
    public UILabel HeaderLabel;

    #endregion

    #region Variables

    /// <summary>
    /// Hilight collision area
    /// </summary>
    UnityEngine.BoxCollider2D BoxCollision;

    /// <summary>
    /// Personas list
    /// </summary>
    UIList<UIPersonaButton, PersonasListConfigurator> personasList;

    /// <summary>
    /// Selected persona button
    /// </summary>
    [System.NonSerialized]
    [HideInInspector]
    public UIPersonaButton CheckedPersonaButton = null;

    /// <summary>
    /// Selected persona
    /// </summary>
    public static CharacterDescription SelectedPersona = null;

    #endregion

    #region Properties

    /// <summary>
    /// Window instance
    /// </summary>
    public static PersonaSelectionWindow Instance { get; private set; }

    #endregion

    #region Callbacks

    /// <summary>
    /// On close action
    /// </summary>
    public static System.Action OnClosed = null;

    #endregion

    #region UI callbacks

    /// <summary>
    /// Called when object is initialised
    /// </summary>
    protected override void Awake()
    {
        // Call base
        base.Awake();

        // Resize hilight
        Hilight.width = UIRoot.Root.activeWidth;
        // The collider below is sized from these values, so the hilight must be resized first.
        Hilight.height = UIRoot.Root.activeHeight;

        // Get collision area
        BoxCollision = GetComponent<BoxCollider2D>();

        // Resize collision area
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        // Assign close button callback
        CloseButton.onClickAction = onCloseButtonClick;

        // Assign confirmation button callback
        ConfirmationButton.onClickAction = onConfirmationButtonClick;

        // Assign window instance
        Instance = this;
    }

    /// <summary>
    /// Called on the frame when a script is enabled just before any of the Update methods is called the first time.
    /// </summary>
    void Start()
    {
        // Update header
        HeaderLabel.text = Locale.Instance.Get("UI/PersonaSelectionWindow/Title");

        // Update confirmation button text
        ConfirmationButton.Text = Locale.Instance.Get("UI/Global/Ok");

        // Create personas list
        personasList = new UIList<UIPersonaButton, PersonasListConfigurator>(PersonasListView);
        // Controls are created by the UIList constructor. Iterate to size, not the buffer length,
        // because the buffer can hold unused slots.
        for (int i = 0; i < personasList.ControlsList.size; i++)
        {
            UIPersonaButton control = personasList.ControlsList.buffer[i];
            control.onCheckAction = onPersonaButtonCheck;
        }

        // Fill personas list
        fillPersonasList();
    }

    /// <summary>
    /// Called when object is being destroyed
    /// </summary>
    protected override void OnDestroy()
    {
        // Call base
        base.OnDestroy();

        // Reset static
        OnClosed = null;
        // Statics are cleared so the next window starts without a selection, callback or stale
        // instance.
        SelectedPersona = null;
        Instance = null;
    }

    #endregion

    #region Logic

    /// <summary>
    /// Fill personas list
    /// </summary>
    void fillPersonasList()
    {
        // Reset scrolling
        personasList.ResetScrolling();

        // Clear list
        personasList.IsLocked = true;
        // The list stays locked from Clear through the last Add and is unlocked after the loop.
        personasList.Clear();

        foreach (var persona in CharactersDescriptions.S.Descriptions)
        {
            // When nothing is selected, the first entry in the enumeration order of Descriptions
            // becomes the default selection.
            if (SelectedPersona == null)
                SelectedPersona = persona.Value;

            PersonasListConfigurator configurator = new PersonasListConfigurator();
            // The whole key/value entry serves as the unique ID.
            configurator.UniqueID = persona;
            configurator.Persona = persona.Value;

            // Add persona into list
            personasList.Add(configurator);
        }

        // Unlock list
        personasList.IsLocked = false;
    }

    #endregion

    #region Events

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
    /// On persona button check
    /// </summary>
    /// <param name="button">Button</param>
    void onPersonaButtonCheck(UICheckButton button)
    {
        // Single selection: checking a button unchecks the previously checked one.
        if (button.IsChecked)
        {
            if (CheckedPersonaButton != null && CheckedPersonaButton != button)
                CheckedPersonaButton.IsChecked = false;

            CheckedPersonaButton = (UIPersonaButton)button;
            SelectedPersona = CheckedPersonaButton.Persona;
        }
        else if (!button.IsChecked && CheckedPersonaButton == button)
        {
            // Only unchecking the current button clears the selection. Unchecking any other button
            // leaves it unchanged.
            CheckedPersonaButton = null;
            SelectedPersona = null;
        }
    }

    /// <summary>
    /// Close button callback
    /// </summary>
    /// <param name="button">Button</param>
    void onCloseButtonClick(UICustomButton button)
    {
        // Cancelling clears the selection. Confirming keeps it for whoever reads SelectedPersona.
        SelectedPersona = null;

        // Close window
        Close(UIWindow.AnimationTypes.FADE_AND_SCALE);
    }

    /// <summary>
    /// Conformation button callback
    /// </summary>
    /// <param name="button">Button</param>
    void onConfirmationButtonClick(UICustomButton button)
    {
        // Close
        Close(UIWindow.AnimationTypes.FADE_AND_SCALE);
    }

    /// <summary>
    /// Close window
    /// </summary>
    public override void Close(UIWindow.AnimationTypes animationType)
    {
        if (OnClosed != null)
        {
            // OnClosed runs when the closing animation ends and is cleared so it fires only once.
            UIWindowsManager.OnAnimationsEnd = OnClosed;
            OnClosed = null;
        }

        // Call base
        base.Close(animationType);
    }

    #endregion
}

/// <summary>
/// Syncs a pooled persona button with the window's static selection.
/// </summary>
public class PersonasListConfigurator : UIListItemConfigurator<UIPersonaButton>
{
    /// <summary>
    /// Item
    /// </summary>
    public CharacterDescription Persona;

    /// <summary>
    /// Updated configurators data
    /// </summary>
    /// <param name="control">Control to be updated</param>
    /// <param name="bForced">Is update being forced</param>
    public override void UpdateData(UIPersonaButton control, bool bForced)
    {
        // Additionaly update data in base class
        base.UpdateData(control, bForced);

        // Reference comparison against the window's static selection.
        bool isContains = PersonaSelectionWindow.SelectedPersona == Persona;

        if (control.IsChecked != isContains)
        {
            // The callback is detached so this programmatic check change does not run
            // onPersonaButtonCheck and alter the selection. It is restored afterwards.
            System.Action<UICheckButton> onCheckAction = control.onCheckAction;
            control.onCheckAction = null;
            control.IsDisabled = false;
            control.IsChecked = isContains;
            control.onCheckAction = onCheckAction;
        }

        // Controls are reused, so the window is re-pointed at whichever control currently shows
        // the selected persona. This requires Instance to be set.
        if (isContains && PersonaSelectionWindow.Instance.CheckedPersonaButton != control)
            PersonaSelectionWindow.Instance.CheckedPersonaButton = control;

        control.Persona = Persona;
    }
}
