using UnityEngine;


/// <summary>
/// Define a UI story intro slide.
/// </summary>
public class UIStoryIntroSlide : CachedMonoBehaviour
{
	public UITexture[] DynamicTextures = null;	// The dynamic textures.
	public UISprite[] Sprites = null;			// The sprites.
	public UILabel[] Labels = null;				// The labels.
	
	public AudioSource Source = null;			// The source.
	public AudioClip Sound = null;				// The sound.
	public float Volume = 1.0f;					// The volume.

	
	/// <summary>
	/// Sets a value indicating whether this <see cref="UIStoryIntroSlide"/> is visible.
	/// </summary>
	/// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
	private bool Visible
	{
		set
		{
			for(int i = 0; i < DynamicTextures.Length; i++)
			{
				DynamicTextures[i].Visible = value;
			}
			
			for(int i = 0; i < Sprites.Length; i++)
			{
				Sprites[i].Visible = value;
			}
			
			for(int i = 0; i < Labels.Length; i++)
			{
				Labels[i].Visible = value;
			}		
		}
	}
	
	
	// Awake this instance.
	private void Awake()
	{
		// Everything starts hidden, so a slide appears only through Show.
		Visible = false;
	}
	
	
	// Raises the destroy event.
	private void OnDestroy()
	{
		// Textures are also unloaded here, because a slide can be destroyed without Hide being
		// called.
		for(int i = 0; i < DynamicTextures.Length; i++)
		{
			UITexturesManager.Unload(DynamicTextures[i]);
		}
	}
	
	
	/// <summary>
	/// Show this instance.
	/// </summary>
	/// <param name="page">Page.</param>
	/// <param name="slide">Slide.</param>
	public void Show(int page, int slide)
	{
		// Loads assets by page and slide number. Example: primary map, page 2, slide 3, second
		// texture gives "/Intro/page2_slide3_texture2". Only the Label1 key has a voice-over clip.
		Visible = true;
		
		// Get the current map type.
		MapTypes mapType = Useful.GetCurrentMapType();
		
		// The texture name prefix.
		string namePrefix = mapType == MapTypes.PRIMARY ? "Intro" : "Intro2";
		
		for(int i = 0; i < DynamicTextures.Length; i++)
		{
			UI.LoadDynamicTexture(DynamicTextures[i], "/" + namePrefix + "/page" + page + "_slide" + slide + "_texture" + (i + 1));
		}
		
		for(int i = 0; i < Labels.Length; i++)
		{
			// Locale strings hold line breaks as a literal backslash-n, which is turned into a
			// real newline here.
			Labels[i].text = Locale.Instance.Get(namePrefix + "/Page" + page + "/Slide" + slide + "/Label" + (i + 1)).Replace("\\n", "\n");
		}
		
		// Check if the source exists.
		if(Source != null &&
		   Sound != null)
		{
			// PlayOneShot leaves other sounds on the same source playing.
			Source.PlayOneShot(Sound, Volume);
		}
		
		// The current key.
		string currentKey = "hero_" + namePrefix + "_Page" + page + "_Slide" + slide + "_Label1";
		
		// Gets the clip with the current key.
		AudioClip clip = Resources.Load<AudioClip>("VoiceOver/Intro/" + currentKey);

		// Play the clip.
		StoryIntroWindow.Instance.PlayVoiceOver(clip);
	}
	
	
	/// <summary>
	/// Ons the skipped.
	/// </summary>
	public void OnSkipped()
	{
		if(Source != null)
		{
			Source.Stop();
		}
		StoryIntroWindow.Instance.StopVoiceOver();
	}
	
	
	/// <summary>
	/// Hide this instance.
	/// </summary>
	public void Hide()
	{
		for(int i = 0; i < DynamicTextures.Length; i++)
		{
			UITexturesManager.Unload(DynamicTextures[i]);
		}
		
		Visible = false;
	}
}
