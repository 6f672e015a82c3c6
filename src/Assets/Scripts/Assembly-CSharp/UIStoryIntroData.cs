using UnityEngine;


/// <summary>
/// Defines the data of the UI story intro state.
/// </summary>
[ExecuteInEditMode]
public class UIStoryIntroData : CachedMonoBehaviour
{
	/// <summary>
	/// Map type this set of intro pages is meant for.
	/// </summary>
	public MapTypes MapType = MapTypes.PRIMARY;	// Specifies the location type.
	public UIStoryIntroPage[] Pages = null;		// Specifies the story intro pages.
	public float SoundsFadeDuration = 0.0f;		// Specifies the sounds fade duration to use on fading.
}
