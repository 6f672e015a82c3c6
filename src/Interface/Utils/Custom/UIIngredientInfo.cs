using UnityEngine;

/// <summary>
/// Container for converting item previews into ingredients with additional information.
/// </summary>
public class UIIngredientInfo : UIControl
{
	/// <summary>
	/// The dynamic texture. Must be linked in the inspector.
	/// </summary>
	public UITexture DynamicTexture;

	public UILabel PrefixLabel;
	public UILabel PostfixLabel;

	/// <summary>
	/// Sets the visibility.
	/// </summary>
	public override bool Visible
	{
		get
		{
			return bVisible;
		}

		set
		{
			if (bVisible == value)
			{
				return;
			}
			bVisible = value;

			DynamicTexture.Visible = bVisible;
			PrefixLabel.Visible = bVisible;
			PostfixLabel.Visible = bVisible;

			// The collider follows visibility, so a hidden control takes no clicks.
			BoxCollider2D bc = BoxCollision;
			bc.enabled = bVisible;

			onVisibilityChange();
		}
	}

	/// <summary>
	/// Awake is always called before any Start functions.
	/// </summary>
	protected override void Awake()
	{
	}

	/// <summary>
	/// This function is called when the MonoBehaviour will be destroyed.
	/// </summary>
	protected override void OnDestroy()
	{
		// The texture is released through UITexturesManager when the control is destroyed.
		if (DynamicTexture != null)
		{
			UITexturesManager.Unload(DynamicTexture);
		}
	}
}
