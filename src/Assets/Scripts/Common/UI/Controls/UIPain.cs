/*
 * Draws a full-screen tinted texture that appears at full strength and fades to transparent,
 * optionally shaped by a mask texture from the HUD folder. FadeIn starts the fade coroutine and
 * Remove cuts it short. Both paths hide the texture, release it and raise OnFaded.
 */
using UnityEngine;
using System.Collections;

public class UIPain : CachedMonoBehaviour
{
	// ten delegat wykorzystywane jest w obiekcie ktory zarzadza informacja dla jakiego miernika jest to przypisane
	public System.Action<UIPain> OnFaded; 

	private UITexture PainTexture;
	private Coroutine painCoroutine = null;

	private void Awake()
	{
		PainTexture = CachedGameObject.GetComponent<UITexture>();

		UICamera.onScreenResize			+= onScreenResize;
		// Sized once at start, so the texture covers the screen before the first resize event.
		onScreenResize();
	}

	private void OnDestroy()
	{
		UITexturesManager.Unload(PainTexture);

		UICamera.onScreenResize	-= onScreenResize;
	}

	public void Remove()
	{
		// Does nothing if no fade is running, so a finished fade does not raise OnFaded a second
		// time.
		if (painCoroutine != null)
		{
			StopCoroutine(painCoroutine);
			painCoroutine			= null;
			UITexturesManager.Unload(PainTexture);
			PainTexture.Visible		= false;

			if (OnFaded != null) OnFaded(this);
		}
	}

	public void FadeIn(Color color, float fadeLength, string maskTextureName)
	{
		if (maskTextureName != null && maskTextureName.Length > 0)
		{
			UI.LoadDynamicTexture(PainTexture, "/HUD/" + maskTextureName);
		}
		else
		{
			UITexturesManager.Unload(PainTexture);
		}
		
		PainTexture.color			= color;
		PainTexture.Visible			= true;
		painCoroutine				= StartCoroutine(DoFade(fadeLength));
	}

	/// <summary>
	/// Alpha falls in 0.05 s steps from just under 1 to 0. With fadeLength 0.5 the first value is
	/// 0.9, and about ten steps follow.
	/// </summary>
	private IEnumerator DoFade(float fadeLength)
	{
		setAlpha(0.0f);
		float time				= 0.0f;
		while (time < fadeLength)
		{
			time				+= 0.05f;
			setAlpha(Mathf.InverseLerp(fadeLength, 0.0f, time));

			yield return new WaitForSeconds(0.05f);
		}

		UITexturesManager.Unload(PainTexture);
		PainTexture.Visible		= false;
		painCoroutine			= null;

		if (OnFaded != null) OnFaded(this);
	}

	private void setAlpha(float alpha)
	{
		Color color				= PainTexture.color;
		color.a					= alpha;
		PainTexture.color		= color;
	}

	private void onScreenResize()
	{
		PainTexture.width		= UIRoot.Root.activeWidth;
		PainTexture.height		= UIRoot.Root.activeHeight;
	}
}
