/*
 * Plays an intro made of pages chosen by map type. Each page runs a slideshow and calls back when
 * it ends, so the next page is opened until the last one closes the window. Awake hides every page
 * of both data sets and registers the static Instance. A click or an Android back press skips the
 * page being played. For the last page, a callback reports the finish time, and Update uses it to
 * start the final sound fades ahead of that time.
 */
using UnityEngine;

public class StoryIntroWindow : UIWindow
{
	public UISprite Shadow;
	public UICollisionControl CollisionControl;

	public UIStoryIntroData PrimaryStoryData;
	public UIStoryIntroData SecondaryStoryData;
	public AudioSource VoiceOverSource;

	/// <summary>
	/// The page set chosen in Awake from the current map type.
	/// </summary>
	private UIStoryIntroData Data = null;
	public static StoryIntroWindow Instance = null;

	/// <summary>
	/// The real time at which to start the closing sound fades; 0 means none is scheduled.
	/// </summary>
	private float soundsFadeoutStartTime = 0.0f;
	/// <summary>
	/// Index of the next page to open, so the page playing is at currentPage - 1.
	/// </summary>
	private int currentPage = 0;

	public static System.Action OnClosed = null;

	protected override void Awake()
	{
		base.Awake();

		// Awake makes the shadow 4 units larger than the screen, while onScreenResize uses the
		// exact screen size.
		Shadow.width = UIRoot.Root.activeWidth + 4;
		Shadow.height = UIRoot.Root.activeHeight + 4;
		UI.ResizeBoxCollider(CollisionControl.BoxCollision, Shadow.width, Shadow.height);

		CollisionControl.onClickAction = onClick;

		for (int i = 0; i < PrimaryStoryData.Pages.Length; ++i)
		{
			PrimaryStoryData.Pages[i].Hide();
		}
		for (int i = 0; i < SecondaryStoryData.Pages.Length; ++i)
		{
			SecondaryStoryData.Pages[i].Hide();
		}

		MapTypes tmpMapType = Useful.GetCurrentMapType();
		switch (tmpMapType)
		{
			case MapTypes.PRIMARY:
				Data = PrimaryStoryData;
				break;
			case MapTypes.SECONDARY:
				Data = SecondaryStoryData;
				break;
		}

		Instance = this;
	}

	private void Start()
	{
		// With no pages, the window closes at once without animation.
		if (Data.Pages.Length == 0)
		{
			Close(AnimationTypes.NONE);
		}
		else
		{
			openPage();
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		Instance = null;
	}

	protected override void Update()
	{
		base.Update();

		// Fires once: the last page fades with true and the page before it with false, and then
		// the schedule is cleared.
		if (soundsFadeoutStartTime != 0.0f && Time.realtimeSinceStartup >= soundsFadeoutStartTime)
		{
			if (Data.Pages.Length > 0)
			{
				Data.Pages[Data.Pages.Length - 1].StartAudioFade(true, Data.SoundsFadeDuration);
			}

			if (Data.Pages.Length > 1)
			{
				Data.Pages[Data.Pages.Length - 2].StartAudioFade(false, Data.SoundsFadeDuration);
			}
			soundsFadeoutStartTime = 0.0f;
		}
	}

	public override void OnAndroidBackButtonClick()
	{
		onClick();
	}

	public bool IsVoiceOverPlaying()
	{
		return VoiceOverSource != null && VoiceOverSource.isPlaying;
	}

	public void PlayVoiceOver(AudioClip clip)
	{
		if (VoiceOverSource != null && clip != null)
		{
			VoiceOverSource.clip = clip;
			VoiceOverSource.Play();
		}
	}

	public void StopVoiceOver()
	{
		if (VoiceOverSource != null)
		{
			VoiceOverSource.Stop();
		}
	}

	private void openPage()
	{
		System.Action<float> onLastSlideShowCallback = null;
		// Only the last page receives the finish-time callback.
		if (currentPage == Data.Pages.Length - 1)
		{
			onLastSlideShowCallback = this.onLastSlideShowCallback;
		}
		Data.Pages[currentPage].StartSlideShow(onSlideShowFinished, onLastSlideShowCallback);
		// Incremented after the slideshow starts, so onSlideShowFinished either opens the next
		// page or closes after the last one.
		++currentPage;
	}
	private void onSlideShowFinished()
	{
		if (currentPage < Data.Pages.Length)
		{
			openPage();
			return;
		}
		Close(AnimationTypes.NONE);
	}

	private void onLastSlideShowCallback(float introFinishTime)
	{
		if (Data.SoundsFadeDuration > 0f)
		{
			// For a finish time of 30 and a fade duration of 2, the fade is scheduled at 28; a
			// zero duration schedules nothing.
			soundsFadeoutStartTime = introFinishTime - Data.SoundsFadeDuration;
		}
	}

	private void onClick()
	{
		// Skips the page currently playing, which is at index currentPage - 1.
		if (currentPage - 1 < Data.Pages.Length)
		{
			UIStoryIntroPage page = Data.Pages[currentPage - 1];
			page.Skip();
		}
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
