/*
 * Lists the player's log entries and rebuilds the list whenever the player data reports a log
 * change, keeping the scroll position across the rebuild. The window subscribes in Awake and
 * unsubscribes in OnDestroy, and shows NoEntriesLabel when the log is empty. On close it passes
 * the static OnClosed callback to UIWindowsManager once and clears it.
 */
using System;
using UnityEngine;

public class LogWindow : UIWindow
{
	public UIListView EntriesListView;
	public UICustomButton CloseButton;
	public UILabel HeaderLabel;
	public UILabel NoEntriesLabel;
	
	private UIList<UILogItem, LogEntriesListConfigurator> entriesList;
	private BoxCollider2D BoxCollision;
	/// <summary>
	/// Static and reset in Awake; it counts ticks only while the panel workaround is required and
	/// stops at 2, so the workaround runs once per window, on the second counted tick.
	/// </summary>
	private static int animationTickCount;
	
	public static Action OnClosed = null;

	protected override void Awake()
	{
		base.Awake();
		
		entriesList = new UIList<UILogItem, LogEntriesListConfigurator>(EntriesListView);
		animationTickCount = 0;
		
		CloseButton.onClickAction = onCloseButtonClick;
		
		// Must stay paired with the removal in OnDestroy, or the player data would keep calling
		// into the destroyed window.
		GameClient.player.PlayerData.OnLogChange += onLogChange;
		
		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
	}
	
	private void Start()
	{
		HeaderLabel.text = Locale.Instance.Get("UI/Log/Header");
		NoEntriesLabel.text = Locale.Instance.Get("UI/Log/NoEntries");
		
		fillEntriesList();		
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		GameClient.player.PlayerData.OnLogChange -= onLogChange;
	}
	
	protected override void tickAnimation()
	{
		base.tickAnimation();
		
		if (Useful.IsUIPanelsHackRequired())
		{
			switch (animationTickCount)
			{
			case 0:
				{
					++animationTickCount;
				}
				break;
				
			case 1:
				{
					++animationTickCount;
					
					// Fix of UI PANELS bug with uninitialized scrolling bounds for some list controls.
					EntriesListView.CachedGameObject.SetActive(false);
					EntriesListView.CachedGameObject.SetActive(true);
					
					for (Int32 i = 0; i < entriesList.ControlsList.size; ++i)
					{
						UILogItem listControl = entriesList.ControlsList.buffer[i];
						
						listControl.CachedGameObject.SetActive(false);
						listControl.CachedGameObject.SetActive(true);
					}
				}
				break;
			}
		}
	}
	
	protected override void onScreenResize()
	{		
		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
		
		base.onScreenResize();
	}
	
	/// <summary>
	/// Any log change, addition or not, rebuilds the whole list.
	/// </summary>
	private void onLogChange(Boolean bAddition)
	{
		fillEntriesList();
	}
	
	private void fillEntriesList()
	{
		// Scroll position is saved before clearing and restored after refilling, so a rebuild
		// keeps the user's place.
		entriesList.SaveScrollingPosition();
		entriesList.IsLocked = true;
		entriesList.Clear();
		
		// Entries are added in buffer order.
		for (Int32 i = 0; i < GameClient.player.PlayerData.LogEntriesList.size; i++)
		{
			addEntry(GameClient.player.PlayerData.LogEntriesList.buffer[i]);
		}

		entriesList.RestoreScrollingPosition();
		entriesList.IsLocked = false;
		
		NoEntriesLabel.Visible = entriesList.ItemsCount == 0;
	}
	
	private void addEntry(LogEntry entry)
	{
		LogEntriesListConfigurator config = new LogEntriesListConfigurator();
		
		config.UniqueID = entry;
		config.Entry = entry;
		
		entriesList.Add(config);
	}
	
	private void onCloseButtonClick(UICustomButton button)
	{
		// This window closes with the TOP animation, unlike the fade-and-scale used by the other
		// windows here.
		Close(AnimationTypes.TOP);
	}
	
	public override void Close(AnimationTypes animationType)
	{
		if (OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}
		
		base.Close(animationType);
	}
}
