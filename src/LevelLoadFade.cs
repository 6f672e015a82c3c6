using System.Collections;
using UnityEngine;

/// <summary>
/// A colour over the whole screen: covers it at once (ClearScreen), uncovers it over time and goes away (FadeIn), or
/// covers it over time and then loads a level (FadeAndLoadLevel, LoadLevel).
/// </summary>
public class LevelLoadFade : MonoBehaviour
{
	// The cover; its alpha is how much of the game it hides.
	private Color color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

	public void ClearScreen(Color fadeColor)
	{
		// Stops a running fade first, so it cannot keep changing the alpha after the screen is
		// covered.
		StopAllCoroutines();
		color = fadeColor;
		color.a = 1.0f;
	}

	public void FadeIn(float fadeLength)
	{
		StopAllCoroutines();
		StartCoroutine(uncover(fadeLength));
	}

	/// <param name="fadeIn">Keeps the cover over the loading and fades it in the loaded level.</param>
	/// <param name="levelName">The level to load; the current one when empty.</param>
	/// <param name="bHoldScreen">Only covers the screen, loads nothing (a later FadeIn or LoadLevel goes on).</param>
	public void FadeAndLoadLevel(Color fadeColor, float fadeLength, bool fadeIn = false, string levelName = "", bool bHoldScreen = false)
	{
		StopAllCoroutines();
		StartCoroutine(fadeAndLoadLevel(fadeColor, fadeLength, fadeIn, levelName, bHoldScreen));
	}

	public void LoadLevel(string levelName)
	{
		Application.LoadLevel(levelName);
	}

	private IEnumerator uncover(float fadeLength)
	{
		// A length of zero or less skips the loop and removes the cover at once. With 2 s at 60
		// fps, each frame takes off about 0.008 of alpha.
		while (color.a > 0.0f && fadeLength > 0.0f)
		{
			yield return null;
			color.a -= Time.deltaTime / fadeLength;
		}
		// The object goes away with the cover, so a later fade needs a new LevelLoadFade.
		Destroy(gameObject);
	}

	private IEnumerator fadeAndLoadLevel(Color fadeColor, float fadeLength, bool fadeIn, string levelName, bool bHoldScreen)
	{
		color = fadeColor;
		color.a = 0.0f;
		while (color.a < 1.0f)
		{
			yield return null;
			// A length of zero or less covers the screen in one frame and avoids dividing by zero.
			color.a = fadeLength > 0.0f ? color.a + Time.deltaTime / fadeLength : 1.0f;
		}

		if (bHoldScreen)
		{
			// The cover stays fully opaque and the object stays alive.
			yield break;
		}

		if (fadeIn)
		{
			// Without this the loaded level would destroy the cover before it could fade in.
			DontDestroyOnLoad(gameObject);
		}
		LoadLevel(levelName.Length > 0 ? levelName : Application.loadedLevelName);
		if (fadeIn)
		{
			// One frame passes before uncovering, so the fade starts in the loaded level.
			yield return null;
			yield return uncover(fadeLength);
		}
	}
}
