/*
 * Shows a full-screen intro that loads the developer logo and, after LaunchDeveloperLogoShowTime
 * of real time, the game logo. It closes on a click, or by a timer when an FPSPlayer exists and
 * the auto-closure period is not negative. A value of 0 in textureSwitchTime or closureTime means
 * off, and Update sets each to 0 once it has fired. Close passes the static OnClosed on to run
 * after the animations.
 */
using System;
using UnityEngine;

public class IntroWindow : UIWindow
{
	public UITexture IntroTexture;
	public UISprite Shadow;
	public UICollisionControl CollisionControl;
	
	private float closureTime;
	private float textureSwitchTime;
	
	public static Action OnClosed = null;

	protected override void Awake()
	{
		base.Awake();
		
		Shadow.width = UIRoot.Root.activeWidth;
		Shadow.height = UIRoot.Root.activeHeight;
		
		UI.ResizeBoxCollider(CollisionControl.BoxCollision, Shadow.width, Shadow.height);

		CollisionControl.onClickAction = () =>
		{
			// Ignore clicks that arrive after closure has been completed but before
			// the game has acquired a chance to become focused.
			if (FPSPlayer.Instance != null)
			{
				Close(AnimationTypes.NONE);
			}
		};
	}

	private void Start()
	{
		UI.LoadDynamicTexture(IntroTexture, "/Logo/developer_logo");

		textureSwitchTime = Time.realtimeSinceStartup + GameSettings.S.LaunchDeveloperLogoShowTime;

		// With no FPSPlayer or a negative period, closureTime stays 0 and there is no timed close.
		// Clicks also need an FPSPlayer to close the window.
		if (FPSPlayer.Instance != null && GameSettings.S.IntroWindowAutoClosurePeriod >= 0f)
		{
			closureTime = Time.realtimeSinceStartup + GameSettings.S.IntroWindowAutoClosurePeriod;
		}
	}
	
	protected override void Update()
	{
		base.Update();

		if (textureSwitchTime != 0f)
		{
			if (Time.realtimeSinceStartup >= textureSwitchTime)
			{
				textureSwitchTime = 0f;
				UI.LoadDynamicTexture(IntroTexture, "/Logo/game_logo");
			}
		}
		
		if (closureTime != 0f)
		{
			if (Time.realtimeSinceStartup >= closureTime)
			{
				// While a window animation runs, the timed close is put off and tried again on the
				// next frame.
				if (IsAnimating)
				{
					return;
				}
				
				closureTime = 0f;
				Close(AnimationTypes.FADE);
			}
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();

		UITexturesManager.Unload(IntroTexture);
	}
	
	protected override void onScreenResize()
	{
		Shadow.width = UIRoot.Root.activeWidth;
		Shadow.height = UIRoot.Root.activeHeight;
		
		UI.ResizeBoxCollider(CollisionControl.BoxCollision, Shadow.width, Shadow.height);
		base.onScreenResize();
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
