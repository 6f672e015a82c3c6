using System;
using UnityEngine;


/// <summary>
/// Defines a UI story intro state page.
/// </summary>
[ExecuteInEditMode]
public class UIStoryIntroPage : CachedMonoBehaviour
{
	public int PageNumber = 0;											// Specifies the page number.
	public UIStoryIntroSlide[] Slides = null;							// Specifies the slides.
	public AudioSource Source = null;									// Specifies the source.
	public AudioSource AdditionalSource = null;							// Specifies the additional source.
	public float SoundFadeDuration = 0.0f;								// Specifies the sound fade duration.
	public float AdditionalSoundPlaybackDelay = 0.0f;					// Specifies the additional sound playback delay.
	
	private Action completionCallback = null;							// The completion callback.
	private Action<float> lastSlideShowCallback = null;					// The last slide show callback.
	private float nextSlideShowTime = 0.0f;								// Specifies the next slide show time.
	private float soundFadeTime = 0.0f;                					// The sound fade time.
	private float additionalSoundFadeTime = 0.0f;                		// The additional sound fade time.
	private float additionalSoundFadeDuration = 0.0f;                	// The additional sound fade duration.
	private float additionalSoundPlaybackTime = 0.0f;					// The additional sound playback time.
	private int currentSlide = 0;										// The current slide.
	
	
	/// <summary>
	/// Starts the slide show.
	/// </summary>
	/// <param name="completionCallback">Completion callback.</param>
	/// <param name="lastSlideShowCallback">Last slide show callback.</param>
	public void StartSlideShow(Action completionCallback, Action<float> lastSlideShowCallback)
	{
		this.completionCallback = completionCallback;
		this.lastSlideShowCallback = lastSlideShowCallback;
		
		// Check if the source exists.
		if(Source != null &&
		   Source.clip != null)
		{
			// Play the sound.
			Source.Play();
		}

		if(AdditionalSource != null &&
		   AdditionalSource.clip != null)
		{
			// A zero delay plays the additional sound at once. Otherwise Update starts it when the
			// realtime clock reaches the scheduled time.
			if(AdditionalSoundPlaybackDelay == 0.0f)
			{
				AdditionalSource.Play();
			}
			else
			{
				// All page timing uses realtimeSinceStartup, so it is unaffected by
				// Time.timeScale.
				additionalSoundPlaybackTime = Time.realtimeSinceStartup + AdditionalSoundPlaybackDelay;	
			}
		}
		
		// Show the first slide.
		showNextSlide();
	}
	
	
	/// <summary>
	/// Hide this instance.
	/// </summary>
	public void Hide()
	{
		for(int i = 0; i < Slides.Length; i++)
		{
			Slides[i].Hide();
		}
	}
	
	
	/// <summary>
	/// Skip this instance.
	/// </summary>
	public void Skip()
	{			
		StoryIntroWindow.Instance.StopVoiceOver();
		// After the last slide currentSlide equals Slides.Length, so there is no slide left to
		// notify.
		if(currentSlide < Slides.Length)
		{
			Slides[currentSlide].OnSkipped();
		}
		
		// Makes the next slide due now and advances in the same frame. The voice-over is stopped
		// first because Update never advances while it plays.
		nextSlideShowTime = Time.realtimeSinceStartup;
		
		Update();
	}

	
	/// <summary>
	/// Starts the audio fade.
	/// </summary>
	/// <param name="bPrimarySound">If set to <c>true</c> b primary sound.</param>
	/// <param name="fadeDuration">Fade duration.</param>
	public void StartAudioFade(bool bPrimarySound, float fadeDuration)
	{
		if(bPrimarySound)
		{
			SoundFadeDuration = fadeDuration;
			// Update lowers the volume linearly to 0. Example: with a duration of 2 and 1 second
			// left, the volume is 0.5.
			soundFadeTime = Time.realtimeSinceStartup + fadeDuration;
		}
		else
		{
			additionalSoundFadeDuration = fadeDuration;
			additionalSoundFadeTime = Time.realtimeSinceStartup + fadeDuration;
		}
	}
	
	
	// Shows the next slide.
	private void showNextSlide()
	{	
		// Show the current slide.
		Slides[currentSlide].Show(PageNumber, (currentSlide + 1));
		
		// Increase the current slide.
		currentSlide++;

		// Check if the previous is the last slide.
		bool isLastSlide = (currentSlide >= Slides.Length);
		
        // Get the current map type.
        MapTypes mapType = Useful.GetCurrentMapType();
		
        float delay = 0.0f;
		// Map types other than these two keep a zero delay, so the next step is due immediately.
		switch(mapType)
		{
		case MapTypes.PRIMARY:
			// The delay after the last slide uses the pages setting and decides when the page
			// completes.
			delay = isLastSlide ? GameSettings.S.GameIntroPagesDelay : GameSettings.S.GameIntroSlidesDelay;
			break;
			
		case MapTypes.SECONDARY:
			delay = isLastSlide ? GameSettings.S.GameIntro2PagesDelay : GameSettings.S.GameIntro2SlidesDelay;
			break;
		}

		// Set the next slide show time.
		nextSlideShowTime = Time.realtimeSinceStartup + delay;
		
		// Check if the previous is the last slide.
		if(isLastSlide &&
		   lastSlideShowCallback != null)
		{
			// Pass the last slide show time to the callback.
			lastSlideShowCallback(nextSlideShowTime);
		}
	}


	/// <summary>
	/// Raises the update event.
	/// </summary>
	private void Update()
	{
		// Check if the sound needs to be faded.
		if(soundFadeTime != 0.0f &&
		   Source != null)
		{
			Source.volume = Mathf.Clamp01((soundFadeTime - Time.realtimeSinceStartup) / SoundFadeDuration);
			if(Time.realtimeSinceStartup >= soundFadeTime)
			{
				// Zero is the "nothing pending" marker for every timestamp in this class.
				soundFadeTime = 0.0f;
			}
		}
		
		if(additionalSoundFadeTime != 0.0f &&
		   AdditionalSource != null)
		{
			AdditionalSource.volume = Mathf.Clamp01((additionalSoundFadeTime - Time.realtimeSinceStartup) / additionalSoundFadeDuration);
			if(Time.realtimeSinceStartup >= additionalSoundFadeTime)
			{
				additionalSoundFadeTime = 0.0f;
			}
		}
		
		if(additionalSoundPlaybackTime != 0.0f &&
		   AdditionalSource != null &&
		   Time.realtimeSinceStartup >= additionalSoundPlaybackTime)
		{
			AdditionalSource.Play();
			additionalSoundPlaybackTime = 0.0f;
		}
		
		// nextSlideShowTime is reset to 0 on completion, so completionCallback fires once per
		// slide show.
		if(nextSlideShowTime != 0.0f &&
		   Time.realtimeSinceStartup >= nextSlideShowTime &&
		   !StoryIntroWindow.Instance.IsVoiceOverPlaying())
		{
			// Check if it was the last slide.
			if(currentSlide >= Slides.Length)
			{
				Hide();
				
				nextSlideShowTime = 0.0f;
				
				if(Source != null &&
				   Source.isPlaying)
				{
					if(SoundFadeDuration <= 0.0f)
					{
						Source.Stop();
					}
					else
					{
						// After completion, the primary sound fades over SoundFadeDuration. A zero
						// or negative duration stops it instead.
						soundFadeTime = Time.realtimeSinceStartup + SoundFadeDuration;	
					}
				}
				
				// completionCallback is called without a null check, so StartSlideShow must be
				// given one.
				completionCallback();
			}
			else
			{
				showNextSlide();	// Show the next slide.
			}
		}
	}
}
