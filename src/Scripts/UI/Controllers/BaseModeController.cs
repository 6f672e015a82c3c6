using System;
using UnityEngine;

public class BaseModeController : CachedMonoBehaviour
{
    public UITexture Background;
    public UICheckButton LaboratoryButton;
    public UICheckButton MenuButton;
    public UICheckButton PersonaButton;
    public UICheckButton ShopButton;
    public UICheckButton WarehouseButton;
    public UICustomButton GlobalTasksButton;
    public UICustomButton QuestTasksButton;
    public GameObject Locations;
    public GameObject LocationButtonPrefab;

    private BetterList<UICheckButton> menuButtonsList = new BetterList<UICheckButton>();
    private BetterList<UILocationButton> locationButtonsList = new BetterList<UILocationButton>();

    private bool bMenuButtonsVisible = true;

    private float notificationsRefreshTime = 0f;

    public static BaseModeController Instance { get; private set; }

    private bool AreMenuButtonsVisible
    {
        get
        {
            return bMenuButtonsVisible;
        }
        set
        {
            if (bMenuButtonsVisible != value)
            {
                bMenuButtonsVisible = value;

                for (int i = 0; i < menuButtonsList.size; ++i)
                {
                    var button = menuButtonsList.buffer[i];
                    button.Visible = bMenuButtonsVisible;
                }
            }
        }
    }

    #region MonoBehaviour implementation

    public bool Visible
    {
        set
        {
            CachedGameObject.SetActive(value);
        }
    }

    private void Awake()
    {
        Instance = this;

        UIStatusBar.AddToScene();

        UI.LoadDynamicTexture(Background, "/Backgrounds/background_base");
        Background.width = UIRoot.Root.activeWidth;
        Background.height = Mathf.Max(UIRoot.Root.activeHeight, UIRoot.Root.activeWidth);

        GlobalTasksButton.DynamicIconSubFolder = "Actions";
        GlobalTasksButton.DynamicIcon = "icon_global_task";
        GlobalTasksButton.Text = Locale.Instance.Get("UI/Base/GlobalTasks");
        GlobalTasksButton.Visible = false;
        GlobalTasksButton.onClickAction = onGlobalTasksButtonClick;

        QuestTasksButton.DynamicIconSubFolder = "Actions";
        QuestTasksButton.DynamicIcon = "icon_quest_task";
        QuestTasksButton.Text = Locale.Instance.Get("UI/Base/QuestTasks");
        QuestTasksButton.Visible = false;
        QuestTasksButton.onClickAction = onQuestTasksButtonClick;

        LoadingScreenController.ResetSavedIndicatorDegrees = false;
        LoadingScreenController.AddToScene();
        LoadingScreenController.Instance.Percent = 100;
        
        UICamera.onScreenResize += onScreenResize;
    }

    private void Start()
    {
        UIStatusBar.Instance.UpdateExperience();
        UIStatusBar.Instance.UpdateHealth();
        UIStatusBar.Instance.UpdateRadiation();
        UIStatusBar.Instance.UpdateSoftCurrency();
        UIStatusBar.Instance.UpdateHardCurrency();
        UIStatusBar.Instance.updateWeight();

        configureMenuButton(LaboratoryButton, "icon_lab", "UI/Base/Menu/Laboratory", onLaboratoryButtonCheck);
        configureMenuButton(MenuButton, "icon_menu", "UI/Base/Menu/Menu", onMenuButtonCheck);
        configureMenuButton(PersonaButton, "icon_character", "UI/Base/Menu/Persona", onPersonaButtonCheck);
        configureMenuButton(ShopButton, "icon_shop", "UI/Base/Menu/Shop", onShopButtonCheck);
        configureMenuButton(WarehouseButton, "icon_store", "UI/Base/Menu/Warehouse", onWarehouseButtonCheck);

        AI.MobStatesCounter = new int[4];

        Reset();
    }

    public void Reset()
    {
        GameClient.player.tasksManager.Tick();

        for (int i = 0; i < locationButtonsList.size; ++i)
        {
            Destroy(locationButtonsList.buffer[i].CachedGameObject);
        }
        locationButtonsList.Clear();

        bool bVisited = false;

#if DEBUG
        bVisited = true;
#elif UNITY_EDITOR
		bVisited = true;
#endif

        foreach (var location in LocationsManager.S.LocationsMap)
        {
            if (location.Value.IsDebugLocation && !bVisited || GameClient.player.PlayerData.Level < location.Value.RequiredLevel)
            {
                continue;
            }
            var button = UI.AddUIObject<UILocationButton>(Locations, LocationButtonPrefab);
            locationButtonsList.Add(button);
            button.CurrentLocation = location.Value;
            button.onClickAction = onLocationButtonClick;

            float xPos = -512 + 1024 * (location.Value.UIMapXPosPercent / 100);
            float yPos = 384 - 768 * (location.Value.UIMapYPosPercent / 100);

            UI.RepositionXY(button, xPos, yPos);
        }

        ReportCompletedTask();
    }

    public void ReportCompletedTask()
    {
        foreach (var task in GameClient.player.tasksManager.QuestTasks)
        {
            var questTask = task;

            if (questTask.IsTaken && questTask.State == BaseTaskData.States.COMPLETED)
            {
                TaskCompletionWindow.CompletedQuestTask = questTask;
                TaskCompletionWindow.OnClosed = delegate
                {
                    GameClient.player.tasksManager.CompleteQuestTask(questTask);
                    RefreshLocations();
                    ReportCompletedTask();
                };
                UIWindowsManager.OpenWindow<TaskCompletionWindow>();
                return;
            }
        }

        for (int i = 0; i < GameClient.player.tasksManager.Tasks.Count; ++i)
        {
            var task = GameClient.player.tasksManager.Tasks[i];

            if (task.Type != TaskTypes.RECOVER_INVENTORY && task.State != BaseTaskData.States.ACTIVE)
            {
                if (task.State == BaseTaskData.States.COMPLETED)
                {
                    task.RefreshRewards();
                    TaskCompletionWindow.CompletedTask = task;
                    TaskCompletionWindow.OnClosed = delegate
                    {
                        GameClient.player.ReportCompletedTask(task);
                        RefreshLocations();
                        ReportCompletedTask();
                    };
                    UIWindowsManager.OpenWindow<TaskCompletionWindow>();
                }
                else
                {
                    GameClient.player.ReportCompletedTask(task);
                    UIMessageBox.Show(new UIMessageBoxSettings()
                        {
                            Mode = UIMessageBox.Modes.OK,
                            Message = Locale.Instance.Get("UI/Base/FailedTaskReport"),
                            LeftButtonText = Locale.Instance.Get("UI/Global/Ok"),
                            OnLeftButtonClick = () =>
                            {
                                RefreshLocations();
                                ReportCompletedTask();
                            }
                        });
                }
                return;
            }
        }

        for (int i = 0; i < GameClient.player.tasksManager.Tasks.Count; ++i)
        {
            var task = GameClient.player.tasksManager.Tasks[i];

            if (task.Type == TaskTypes.RECOVER_INVENTORY && !task.WasPlayerNotified)
            {
                task.WasPlayerNotified = true;
                LocationData location = LocationsManager.S[task.LocationID];
                var settings = new UIMessageBoxSettings();
                settings.Mode = UIMessageBox.Modes.YES_NO;
                settings.Message = Locale.Instance.Get("UI/Base/DeathReport").Replace("{x}", (location != null) ? location.Title : string.Empty);
                settings.LeftButtonText = Locale.Instance.Get("UI/Global/No");
                settings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
                settings.OnLeftButtonClick = delegate
                {
                    ReportCompletedTask();
                };
                settings.OnRightButtonClick = delegate
                {
                    GameClient.S.LoadScene(location.SceneName);
                };
                UIMessageBox.Show(settings);
                return;
            }
        }
    }

    private void LateUpdate()
    {
        if (LoadingScreenController.Instance != null)
        {
            Destroy(LoadingScreenController.Instance.CachedGameObject);
        }

        GlobalTasksButton.Visible = GameClient.player.tasksManager.GlobalTasks.Count > 0;

        AreMenuButtonsVisible = UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating;

        bool bHide = UIWindowsManager.GetOpenedWindow<UIMessageBox>() != null || UIWindowsManager.GetOpenedWindow<PlazmaExchangeWindow>() != null
                     || UIWindowsManager.GetOpenedWindow<TaskCompletionWindow>() != null || UIWindowsManager.GetOpenedWindow<LevelUpWindow>() != null || UI.IsInputBlocked || UIWindowsManager.IsAnimating;

        if (bHide)
        {
            notificationsRefreshTime = Time.realtimeSinceStartup + 0.5f;
        }
        else if (Time.realtimeSinceStartup >= notificationsRefreshTime)
        {
            if (GameClient.player.PlayerData.CurrentPlasm > 1000)
            {
                UIWindowsManager.OpenWindow<PlazmaExchangeWindow>();
            }
            else if (GameClient.player.PlayerData.ReportLevelUp && GameClient.player.PlayerData.ItemRewards != null && UIWindowsManager.TopWindow == null)
            {
                LevelUpWindow.ItemRewards = GameClient.player.PlayerData.ItemRewards;
                GameClient.player.PlayerData.ReportLevelUp = false;
                GameClient.player.PlayerData.ItemRewards = null;
                UIWindowsManager.OpenWindow<LevelUpWindow>();
            }
            else
            {
                var artifacts = GameClient.player.Warehouse.GetItemsByType(Item.Types.ARTIFACT);
                if (artifacts != null)
                {
                    for (int i = 0; i < artifacts.Count; ++i)
                    {
                        var artifact = artifacts[i] as ArtifactItem;
                        if (artifact.State == ArtifactItem.States.BEING_ACTIVATED && artifact.IsActive)
                        {
                            var settings = new UIMessageBoxSettings();
                            settings.Mode = UIMessageBox.Modes.YES_NO;
                            settings.Message = Locale.Instance.Get("UI/Scientist/ArtifactActivationReport");
                            settings.LeftButtonText = Locale.Instance.Get("UI/Scientist/SendArtifactToWarehouse");
                            settings.RightButtonText = Locale.Instance.Get("UI/Scientist/SendArtifactToInventory");
                            settings.OnLeftButtonClick = delegate
                            {
                                artifact = GameClient.player.WithdrawItemFromWarehouse(GameClient.player.Warehouse, artifact) as ArtifactItem;
                                var status = ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE;

                                GameClient.player.MoveItemToWarehouse(GameClient.player.Warehouse, artifact, out status);
                            };
                            settings.OnRightButtonClick = delegate
                            {
                                GameClient.player.WithdrawItemFromWarehouse(GameClient.player.Warehouse, artifact);
                            };
                            UIMessageBox.Show(settings);
                            break;
                        }
                    }
                }
            }

            notificationsRefreshTime = Time.realtimeSinceStartup + 0.5f;
        }
    }

    private void OnDestroy()
    {
        UICamera.onScreenResize -= onScreenResize;
        UITexturesManager.Unload(Background);
        Instance = null;
    }

    #endregion

    public void RefreshLocations()
    {
        for (int i = 0; i < locationButtonsList.size; ++i)
        {
            locationButtonsList.buffer[i].Refresh();
        }
    }

    private void configureMenuButton(UICheckButton button, string iconName, string localizationKey, Action<UICheckButton> onCheckAction)
    {
        button.DynamicIconSubFolder = "Base";
        button.DynamicIcon = iconName;
        button.Text = Locale.Instance.Get(localizationKey);
        button.onCheckAction = onCheckAction;

        menuButtonsList.Add(button);
    }

    #region Events

    private void onLocationButtonClick(UICustomButton button)
    {
        var locationButton = button as UILocationButton;

        if (locationButton.CurrentLocation != null)
        {
            if (!doesPlayerHaveActiveTask(locationButton))
            {
                UIMessageBox.Show(new UIMessageBoxSettings()
                    {
                        Mode = UIMessageBox.Modes.OK,
                        Message = Locale.Instance.Get("UI/Base/LocationCanNotBeEnteredWithoutTaskMessage"),
                        LeftButtonText = Locale.Instance.Get("UI/Global/Ok"),
                    });
            }
            else
            {
                GameClient.S.LoadScene(locationButton.CurrentLocation.SceneName);
            }
        }
    }

    private bool doesPlayerHaveActiveTask(UILocationButton locationButton)
    {
        if (GameClient.player.tasksManager.GetTasksCount(TaskTypes.FIND_ITEM, locationButton.CurrentLocation.ID) > 0)
        {
            return true;
        }
        if (GameClient.player.tasksManager.GetTasksCount(TaskTypes.KILL_MOB, locationButton.CurrentLocation.ID) > 0)
        {
            return true;
        }
        foreach (var task in GameClient.player.tasksManager.QuestTasks)
        {
            if (task.IsTaken && task.TakenLocationID == locationButton.CurrentLocation.ID)
            {
                return true;
            }
        }
        return false;
    }

    private void onLaboratoryButtonCheck(UICheckButton button)
    {
        if (button.IsChecked)
        {
            button.IsChecked = false;
            UIWindowsManager.OpenWindow<LaboratoryWindow>(UIWindow.AnimationTypes.BOTTOM);
        }
    }

    private void onMenuButtonCheck(UICheckButton button)
    {
        if (button.IsChecked)
        {
            button.IsChecked = false;
            InventoryWindow.CurrentWarehouse = GameClient.player.Warehouse;
            UIWindowsManager.OpenWindow<InventoryWindow>(UIWindow.AnimationTypes.LEFT);
        }
    }

    private void onPersonaButtonCheck(UICheckButton button)
    {
        if (button.IsChecked)
        {
            button.IsChecked = false;
            UIWindowsManager.OpenWindow<SkillsWindow>(UIWindow.AnimationTypes.RIGHT);
        }
    }

    private void onShopButtonCheck(UICheckButton button)
    {
        if (button.IsChecked)
        {
            button.IsChecked = false;
            ShopWindow.RequestedFilter = ShopWindow.Filters.WEAPONS;
            UIWindowsManager.OpenWindow<ShopWindow>(UIWindow.AnimationTypes.BOTTOM);
        }
    }

    private void onWarehouseButtonCheck(UICheckButton button)
    {
        if (button.IsChecked)
        {
            button.IsChecked = false;
            UIWindowsManager.ConcurrentMode = true;
            UIWindowsManager.OnAnimationsEnd = delegate
            {
                UIWindowsManager.ConcurrentMode = false;
            };

            InventoryWindow.CurrentWarehouse = GameClient.player.Warehouse;
            UIWindowsManager.OpenWindow<InventoryWindow>(UIWindow.AnimationTypes.BOTTOM);
        }
    }

    private void onGlobalTasksButtonClick(UICustomButton button)
    {
        GlobalTasksWindow.RequestedFilter = GlobalTasksWindow.Filters.GLOBAL_TASKS;
        UIWindowsManager.OpenWindow<GlobalTasksWindow>(UIWindow.AnimationTypes.RIGHT);
    }

    private void onQuestTasksButtonClick(UICustomButton button)
    {
        GlobalTasksWindow.RequestedFilter = GlobalTasksWindow.Filters.QUEST_TASKS;
        UIWindowsManager.OpenWindow<GlobalTasksWindow>(UIWindow.AnimationTypes.RIGHT);
    }

    private void onScreenResize()
    {
        Background.width = UIRoot.Root.activeWidth;
        Background.height = Mathf.Max(UIRoot.Root.activeHeight, UIRoot.Root.activeWidth);

        UI.ForceUpdateBoxColliders(CachedGameObject);
    }

    #endregion
}
