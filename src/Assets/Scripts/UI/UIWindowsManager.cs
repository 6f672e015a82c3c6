using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the stack of open windows and serialises their opening, closing, hiding and restoring
/// animations. Outside ConcurrentMode, only one window animates at a time, and later requests wait
/// in queuedTasks.
/// </summary>
public static class UIWindowsManager
{
	/// <summary>
	/// A structure representing task with the unknown handler method's signature.
	/// 
	/// We can use either this structure or delegate for queued actions.
	/// In general, it is not a good idea to have any logic in UI manager class.
	/// </summary>
	internal struct QueuedTask
	{
		public UIWindow.AnimationActions animationAction;
		public UIWindow.AnimationTypes animationType;
		public UIWindow windowInstance;
		public AudioClip customSound;
		public System.Type windowType;
	}
	
	// We need prioritized tasks, since architecturally all actions are not
	// performed/started immediately and consequentially might invoke weird race conditions
	static BetterList<QueuedTask> queuedTasks = new BetterList<QueuedTask>();
	
	// A special queue for storing windows with current single visible window mode
	static BetterList<UIWindow> hiddenWindowsQueue = new BetterList<UIWindow>();
	
	// A single instance pool for prefab's instance
	static BetterList<UIWindow> windowsStack = new BetterList<UIWindow>();
	
	// Special windows that always open on top making other windows transparent to user interaction until they are closed.
	static HashSet<System.Type> TopMostWindowTypes = new HashSet<System.Type>()
	{
		typeof(UIInfoBox),
		typeof(UIMessageBox),
		typeof(SettingsWindow),
		typeof(IntroWindow),
		typeof(SkillInfoWindow),
		typeof(HelpWindow),
		typeof(AmountSelectorWindow),
		typeof(IngredientsWindow),
		typeof(SetInfoWindow),
		typeof(ItemInfoWindow),
		typeof(WeaponInfoWindow),
		typeof(PersonaSelectionWindow),
		typeof(ResurrectionWindow),
		typeof(UIIngameMenuWindow),
		typeof(UIIngameMenuWindow_PC),
        typeof(MagicBoxWindow),
        typeof(MagicBoxReportWindow)
    };

    public static UIShadowPanel ShadowPanel { get; private set; }

	/// <summary>
	/// Gets the top-most window (in a stack).
	/// </summary>
	public static UIWindow TopWindow
	{
		get
		{
			return windowsStack.Peek();
		}
	}

	/// <summary>
	/// True, if a UI is currently in transitional state (in a middle of animating a window).
	/// </summary>
	public static bool IsAnimating
	{
		// Pending tasks count as animating, so callers wait until the queue has drained.
		get
		{
			return
			(
				(TopWindow != null && TopWindow.IsAnimating) ||
				queuedTasks.size > 0
			);
		}
	}

	/// <summary>
	/// True if stack of UI windows does not contain active elements
	/// </summary>
	public static bool IsStackEmpty
	{
		get
		{
			return 
			(
				TopWindow == null &&
				windowsStack.size == 0
			);
		}
	}

    /// <summary>
    /// Initializes the UI windows manager.
    /// </summary>
    public static void Initialize()
    {
    }

    /// <summary>
    /// Gets the window from a stack.
    /// </summary>
    /// <returns>A reference to a window instance or NULL, if window couldn't be found.</returns>
    /// <typeparam name="T">The 1st type parameter. Should be a valid UIWindow subclass.</typeparam>
    public static T GetOpenedWindow<T>() where T : UIWindow
	{
		var windowType = typeof(T);
		
		// Searches from the top of the stack, so the most recently opened window of that type is
		// returned.
		for (var i = windowsStack.size - 1; i >= 0; i--)
		{
			var window = windowsStack.buffer[i];
			if (window.GetWindowType() == windowType)
			{
				return (T) window;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Opens the window by searching window with specified name in the Resources/UI/Windows/ directory and putting it on a 
	/// camera of first UI panel.
	/// </summary>
	/// <returns>A reference to the window instance.</returns>
	/// <typeparam name="T">The 1st type parameter. Should be a valid UIWindow subclass.</typeparam>
	/// <param name="animationType">Animation type to use for showing window.</param>
	/// <param name="customSound">Custom sound that will be played for the window openning</param>
	/// <param name="bAllowQueue">Optinal parameter for queueing the window opening. If animation is still in progress and bAllowQueue is false, opening will fail</param>
	public static T OpenWindow<T>(UIWindow.AnimationTypes animationType = UIWindow.AnimationTypes.RANDOM, AudioClip customSound = null, bool bAllowQueue = false) where T : UIWindow
	{
        return (T) OpenWindow(typeof(T), animationType, customSound, bAllowQueue);
    }
    
    /// <summary>
    /// Opens the window by searching window with specified name (of a given type) in the Resources/UI/Windows/ directory and putting it on a 
    /// camera of first UI panel.
    /// </summary>
    /// <returns>A reference to the window instance.</returns>
    /// <param name="windowType">Type of the window to open. Should be a valid UIWindow subclass.</param>
    /// <param name="animationType">Animation type to use for showing window.</param>
    /// <param name="customSound">Custom sound that will be played for the window openning</param>
    /// <param name="bAllowQueue">Optinal parameter for queueing the window opening. If animation is still in progress and bAllowQueue is false, opening will fail</param>
    public static UIWindow OpenWindow(System.Type windowType, UIWindow.AnimationTypes animationType = UIWindow.AnimationTypes.RANDOM, AudioClip customSound = null, bool bAllowQueue = false)
    {
        if (animationType != UIWindow.AnimationTypes.NONE)
        {
            // Currently all animations should be a FADE, which is using only alpha, 
            // since non-alpha matters (like position) can create graphical artfacts when window is unloaded async.
            animationType = UIWindow.AnimationTypes.FADE;
        }
        
        // A queued opening returns null now. The window is created later, when processTasks runs
        // the task.
        if (!ConcurrentMode && TopWindow != null && TopWindow.IsAnimating)
        {
            if (bAllowQueue)
            {
                queueTask(UIWindow.AnimationActions.WINDOW_OPENING, animationType, null, windowType, customSound);
            }
            else
            {
                Debug.LogWarning("Can't open window when animation is in progress");
            }

            return null;
        }
        
        // In single-visible mode, a new ordinary window first hides the current one and opens
        // after the hiding animation ends. Top-most types open over it without hiding it.
        if (SingleVisibleWindowMode && TopWindow != null && !TopMostWindowTypes.Contains(windowType))
        {
            HideWindow(TopWindow);
            queueTask(UIWindow.AnimationActions.WINDOW_OPENING, animationType, null, windowType, customSound);
            return null;
        }

        // Load prefab from the resources directory
        var filepath = "UI/Windows/" + windowType.ToString();
        var resource = Resources.Load<GameObject>(filepath) as GameObject;
        if (resource == null)
        {
            Debug.LogError("Warning! UI window prefab " + filepath + " was not found!");
            return null;
        }
        
        // Create window
        // Before opening new window we again need to unpress currently pressed buttons, 
        // since whe making new window instance, it actually moves away closed widget, 
        // which means that button release event won't be broadcasted.
        // This only applies to platform-independent custom buttons
        for (var i = 0; i < UICustomButton.CurrentPressedButtons.size; i--, i++)
        {
            var button = UICustomButton.CurrentPressedButtons.buffer[i];
            if (button != null)
            {
                button.UnPress();
            }
        }
        
        // The window is parented to the first UI camera and becomes the new top of the stack.
        var windowInstance = UI.AddUIObject<UIWindow>(UICamera.list[0].CachedGameObject, resource);

        windowsStack.Add(windowInstance);

        startAnimation(windowInstance, UIWindow.AnimationActions.WINDOW_OPENING, animationType);
        
        if (UISounds.Instance.WindowOpening != null || customSound != null)
        {
            // The intro window never plays the opening sound.
            if (windowType != typeof(IntroWindow))
            {
                NGUITools.PlaySound(customSound != null ? customSound : UISounds.Instance.WindowOpening);
            }
        }

        return windowInstance;
    }

    /// <summary>
    /// Closes a topmost window if it is not null.
    /// </summary>
    /// <param name="animationType">Animation type to use for closing window.</param>
    public static void CloseTopWindow(UIWindow.AnimationTypes animationType = UIWindow.AnimationTypes.RANDOM)
	{
        if (animationType != UIWindow.AnimationTypes.NONE)
        {
            // Currently all animations should be a FADE, which is using only alpha, 
            // since non-alpha matters (like position) can create graphical artfacts when window is unloaded async.
            animationType = UIWindow.AnimationTypes.FADE;
        }
        
        if (TopWindow != null)
        {
            TopWindow.Close(animationType);
        }
	}

	/// <summary>
	/// Closes the all opened windows.
	/// </summary>
	/// <param name="animationType">Animation type to use for closing window.</param>
	/// <param name="bAnimateFirstWindowOnly">Signals to animate only the first window in a stack (used for an efficiency).</param>
	public static void CloseAllWindows(UIWindow.AnimationTypes animationType = UIWindow.AnimationTypes.RANDOM, bool bAnimateFirstWindowOnly = true)
	{
        if (animationType != UIWindow.AnimationTypes.NONE)
        {
            // Currently all animations should be a FADE, which is using only alpha, 
            // since non-alpha matters (like position) can create graphical artfacts when window is unloaded async.
            animationType = UIWindow.AnimationTypes.FADE;
        }

        if (IngameMenuController.Instance != null)
        {
            UnityEngine.Object.Destroy(IngameMenuController.Instance.CachedGameObject);
        }

        // First part is for hidden queued windows, destroy them all
        for (var i = 0; i < hiddenWindowsQueue.size; i++)
        {
			// Hidden windows are destroyed at once, without animation, after their atlases are
			// unloaded.
			var window = hiddenWindowsQueue.buffer[i];

			for (int j = 0; j < window.AtlasesToUnload.Length; j++)
			{
				UIAtlas atlas = window.AtlasesToUnload[j];
				Resources.UnloadAsset(atlas.texture);
				Resources.UnloadAsset(atlas.spriteMaterial);
			}

            UnityEngine.Object.Destroy(window.CachedGameObject);
        }

        hiddenWindowsQueue.Clear();

        // Second part is for all assigned windows, animate them on by one - and push their instances into the queue, so nothing is hardcoded 
        for (var i = 0; i < windowsStack.size; i++)
        {
            // Tasks are queued bottom to top, and processTasks takes the newest first. So the top
            // window closes first, and index 0 closes last; it is the only one animated when
            // bAnimateFirstWindowOnly is set.
            var window = windowsStack.buffer[i];

            var curAnimType = (!bAnimateFirstWindowOnly || i == 0) ? animationType : UIWindow.AnimationTypes.NONE;

            queueTask(UIWindow.AnimationActions.WINDOW_CLOSURE, curAnimType, window);
        }

        processTasks();
	}

	/// <summary>
	/// Reports the window animation finish (used by windows to signal that their animation has completed).
	/// </summary>
	/// <param name="windowInstance">A reference to window used within animation.</param>
	/// <param name="animationAction">Type of finished animation.</param>
	public static void ReportWindowAnimationFinish(UIWindow windowInstance, UIWindow.AnimationActions animationAction)
	{
		if (animationAction == UIWindow.AnimationActions.WINDOW_CLOSURE)
		{
            if (ConcurrentMode)
            {
                // In concurrent mode any window may finish closing, so it is removed by instance.
                // Otherwise CloseWindow lets only the top window close, so popping removes it.
                windowsStack.Remove(windowInstance);
            }
            else
            {
                windowsStack.Pop();
            }

			for (int i = 0; i < windowInstance.AtlasesToUnload.Length; i++)
			{
				UIAtlas atlas = windowInstance.AtlasesToUnload[i];
				Resources.UnloadAsset(atlas.texture);
				Resources.UnloadAsset(atlas.spriteMaterial);
			}
			
            UnityEngine.Object.Destroy(windowInstance.CachedGameObject);

            // Once the last visible window is gone, the most recently hidden one is brought back.
            if (SingleVisibleWindowMode && windowsStack.size == 0 && hiddenWindowsQueue.size > 0)
			{
				var hiddenWindow = hiddenWindowsQueue.Pop();
				RestoreWindow(hiddenWindow);
			}
		}
		else if (animationAction == UIWindow.AnimationActions.WINDOW_HIDING)
		{
			// A hidden window leaves the stack but stays in hiddenWindowsQueue so it can be
			// restored.
			windowsStack.Pop();
		}
		else if (!ConcurrentMode && windowsStack.size > 1)
		{
			var underlyingWindow = windowsStack[windowsStack.size - 2];
			if (underlyingWindow == null)
			{
				Debug.LogWarning("Weird UI manager issue - underlying window is null...");
			}
		}

        // Every finished animation resumes the queue, which starts the next task or fires
        // OnAnimationsEnd.
        processTasks();
	}
	
	// Queues up the window for closing - with a given window instance context
    public static bool CloseWindow(UIWindow windowInstance, UIWindow.AnimationTypes animationType = UIWindow.AnimationTypes.RANDOM, bool bAllowQueue = false)
    {
        if (animationType != UIWindow.AnimationTypes.NONE)
        {
            // Currently all animations should be a FADE, which is using only alpha, 
            // since non-alpha matters (like position) can create graphical artfacts when window is unloaded async.
            animationType = UIWindow.AnimationTypes.FADE;
        }
        
        if (!ConcurrentMode && TopWindow != null && TopWindow.IsAnimating)
        {
            if (bAllowQueue)
            {
                // Returns false even when the task is queued. True means the closing animation
                // started now.
                queueTask(UIWindow.AnimationActions.WINDOW_CLOSURE, animationType, windowInstance);
            }
            else
            {
                Debug.LogWarning("Can't close window when animation is in progress");
            }

            return false;
        }

        if (!ConcurrentMode && (windowInstance == null || TopWindow != windowInstance))
        {
            Debug.LogError("Logic error - only top most window can be closed");
            return false;
        }

        startAnimation(windowInstance, UIWindow.AnimationActions.WINDOW_CLOSURE, animationType);

        return true;
    }

    // Hides the window (used by the system only when single window mode is activated)
    private static bool HideWindow(UIWindow windowInstance)
    {
        // A hidden ItemInfoWindow is kept at the end of the queue. The newly hidden window goes
        // beneath it, so the item window is restored first.
        if (hiddenWindowsQueue.size > 0 && hiddenWindowsQueue[hiddenWindowsQueue.size - 1].GetWindowType() == typeof(ItemInfoWindow))
        {
            var lastItem = hiddenWindowsQueue.Pop();
            hiddenWindowsQueue.Add(windowInstance);
            hiddenWindowsQueue.Add(lastItem);
        }
        else
        {
            hiddenWindowsQueue.Add(windowInstance);           
        }

        // Hiding and restoring reuse the window's current animation type.
        startAnimation(windowInstance, UIWindow.AnimationActions.WINDOW_HIDING, windowInstance.CurrentAnimationType);

        return true;
    }

    // Restores the window (used by the system only when single window mode is activated)
    private static bool RestoreWindow(UIWindow windowInstance)
    {
        windowsStack.Add(windowInstance);

        startAnimation(windowInstance, UIWindow.AnimationActions.WINDOW_RESTORING, windowInstance.CurrentAnimationType);
        
        return true;
    }

    // Gets called by the android back button handler within MainMenu, currently only acts as a hook for current window
	public static void OnAndroidBackButtonClick ()
    {
        // Back presses are ignored while input is blocked or while any animation or queued task is
        // pending.
        if (UI.IsInputBlocked || IsAnimating)
        {
            return;
        }
        
        if (TopWindow != null && !TopWindow.IsEmbedded())
        {
            TopWindow.OnAndroidBackButtonClick();
        }
        else
        {
            // With no window, or only an embedded one, the back button offers to quit.
            UIMessageBoxSettings settings = new UIMessageBoxSettings();
            settings.Mode = global::UIMessageBox.Modes.YES_NO;

            settings.Message = Locale.Instance.Get("UI/BackButtonQuitProposal");
            settings.LeftButtonText = Locale.Instance.Get("UI/Global/No");
            settings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
            settings.OnRightButtonClick = (() => { Application.Quit(); });

            global::UIMessageBox.Show(settings);
        }
    }

    private static void queueTask(UIWindow.AnimationActions animationAction, UIWindow.AnimationTypes animationType, UIWindow windowInstance, System.Type windowType = null, AudioClip customSound = null)
    {
        var newTask = new QueuedTask();
        newTask.animationAction = animationAction;
        newTask.animationType = animationType;
        newTask.windowInstance = windowInstance;
        newTask.windowType = windowType;
        newTask.customSound = customSound;

        queuedTasks.Add(newTask);
    }

    private static void processTasks()
    {
        if (!ConcurrentMode && TopWindow != null && TopWindow.IsAnimating)
        {
            return;
        }

        if (ConcurrentMode)
        {
            for (var i = 0; i < windowsStack.size; i++)
            {
                var window = windowsStack.buffer[i];
                if (window.IsAnimating)
                {
                    return;
                }
            }
        }

        // When nothing is left to do, OnAnimationsEnd fires once. It is cleared before the call,
        // so the callback can set a new one.
        if (queuedTasks.size == 0)
        {
            if (OnAnimationsEnd != null)
            {
                var del = OnAnimationsEnd;
                OnAnimationsEnd = null;
                del();
            }

            return;
        }

        // Pop takes the most recently queued task.
        var task = queuedTasks.Pop();

        switch (task.animationAction)
        {
            case UIWindow.AnimationActions.WINDOW_CLOSURE:
                CloseWindow(task.windowInstance, task.animationType);
                break;

            case UIWindow.AnimationActions.WINDOW_OPENING:
                OpenWindow(task.windowType, task.animationType, task.customSound);
                break;

            case UIWindow.AnimationActions.WINDOW_HIDING:
                HideWindow(task.windowInstance);
                break;

            case UIWindow.AnimationActions.WINDOW_RESTORING:
                RestoreWindow(task.windowInstance);
                break;
        }
    }
    
    private static void startAnimation(UIWindow windowInstance, UIWindow.AnimationActions animationAction, UIWindow.AnimationTypes animationType)
    {
        windowInstance.StartAnimation(animationAction, animationType);
    }

    public static void OnWindowDestroy(UIWindow window)
    {
        // Removes the destroyed window from both lists and unloads its atlases, so neither list
        // keeps a destroyed window.
        for (var i = 0; i < windowsStack.size; i++)
        {
            var currentWindow = windowsStack.buffer[i];
            if (currentWindow == window)
            {
                windowsStack.RemoveAt(i);
                break;
            }
        }

        for (var i = 0; i < hiddenWindowsQueue.size; i++)
        {
            var currentWindow = hiddenWindowsQueue.buffer[i];
            if (currentWindow == window)
            {
                hiddenWindowsQueue.RemoveAt(i);
                break;
            }
        }

        // Unload unpacked atlases
        for (int i = 0; i < window.AtlasesToUnload.Length; i++)
        {
            UIAtlas atlas = window.AtlasesToUnload[i];
            Resources.UnloadAsset(atlas.texture);
            Resources.UnloadAsset(atlas.spriteMaterial);
        }
    }

    private static Camera createUtilityCamera()
    {
        var go = new GameObject("UIWindowsManagerUtilityCamera");
        var cam = go.AddComponent<Camera>();
        cam.hideFlags = HideFlags.HideAndDontSave;
        cam.enabled = false;
        
        return cam;
    }

    public static bool SingleVisibleWindowMode = true;
    public static bool ConcurrentMode = false;
    public static System.Action OnAnimationsEnd;
}
