using UnityEngine;

/// <summary>
/// Container for indicator controls with the logic of showing and hiding.
/// </summary>
public class UIIndicator : CachedMonoBehaviour
{
	/// <summary>
	/// The arrow indicator. Must be linked in the inspector. Should have no Virtual Pixel Size to be calculated correctly in different resolutions.
	/// </summary>
	public UISprite ArrowIndicator;

	/// <summary>
	/// The background, if any. Must be linked in the inspector. Optional.
	/// </summary>
	public UISprite Background;

	/// <summary>
	/// The circle, if any. Must be linked in the inspector. Optional.
	/// </summary>
	public UISprite Circle;

	/// <summary>
	/// The dynamic texture. Must be linked in the inspector. Optional.
	/// </summary>
	public UITexture DynamicTexture;

	/// <summary>
	/// The collision control, if present, to handle input. Must be linked in the inspector. Optional.
	/// </summary>
	public UICollisionControl CollisionControl;

	/// <summary>
	/// Visibility of the indicator.
	/// </summary>
	private bool bVisible = true;

	/// <summary>
	/// Gets the default arrow indicator position.
	/// </summary>
	/// <value>The default arrow indicator position.</value>
	public Vector2 DefaultArrowIndicatorPosition
	{
		get;
		private set;
	}

	/// <summary>
	/// Gets or sets the visibility of the indicator.
	/// </summary>
	/// <value>The visibility of the indicator.</value>
	public bool Visible
	{
		get
		{
			return bVisible;
		}

		set
		{
			if (bVisible != value)
			{
				bVisible = value;

				this.ArrowIndicator.Visible = bVisible;
				if (this.Background != null) this.Background.Visible = bVisible;
				if (this.Circle != null) this.Circle.Visible = bVisible;
				// The dynamic texture is only shown while a texture is actually assigned.
				if (this.DynamicTexture != null) this.DynamicTexture.Visible = bVisible && DynamicTexture.mainTexture != null;
				if (CollisionControl != null)
				{
					CollisionControl.BoxCollision.enabled = bVisible;
				}
			}
		}
	}

	/// <summary>
	/// Awake is always called before any Start functions.
	/// </summary>
	private void Awake()
	{
		// This rest position is the centre that Rotate offsets from. Later moves of the arrow do
		// not change it.
		DefaultArrowIndicatorPosition = new Vector2(ArrowIndicator.cachedTransform.localPosition.x, ArrowIndicator.cachedTransform.localPosition.y);
	}

	/// <summary>
	/// This function is called when the MonoBehaviour will be destroyed.
	/// </summary>
	private void OnDestroy()
	{
		// Releases the texture through UITexturesManager when the indicator is destroyed.
		if (DynamicTexture != null)
		{
			UITexturesManager.Unload(DynamicTexture);
		}
	}

	/// <summary>
	/// Изменить размеры всех дочерних виджетов.
	/// </summary>
	/// <param name="widthScaleFactor">Масштабирующий множитель для ширины.</param>
	/// <param name="heightScaleFactor">Масштабирующий множитель для высоты.</param>
	public void ScaleContents(float widthScaleFactor, float heightScaleFactor)
	{
		scaleSprite(ArrowIndicator, widthScaleFactor, heightScaleFactor);
		scaleSprite(Background, widthScaleFactor, heightScaleFactor);
		scaleSprite(Circle, widthScaleFactor, heightScaleFactor);
		if (DynamicTexture != null) UI.ScaleWidget(DynamicTexture, widthScaleFactor, heightScaleFactor);
		// The collider is scaled too, so the input area keeps matching the resized widgets.
		if (CollisionControl != null && CollisionControl.BoxCollision != null)
		{
			Vector2 newColliderSize = CollisionControl.BoxCollision.size;
			newColliderSize.x *= widthScaleFactor;
			newColliderSize.y *= heightScaleFactor;
			CollisionControl.BoxCollision.size = newColliderSize;
		}
	}

	private void scaleSprite(UISprite sprite, float widthScaleFactor, float heightScaleFactor)
	{
		// Missing optional sprites are skipped, and only sliced sprites are resized. Other types
		// keep their size.
		if (sprite == null || sprite.type != UISprite.Type.Sliced)
		{
			return;
		}
		UI.ScaleWidget(sprite, widthScaleFactor, heightScaleFactor);
	}

	/// <summary>
	/// Rotatets the indicator around the center.
	/// </summary>
	/// <param name="angle">Angle.</param>
	/// <param name="radius">Radius.</param>
	public void Rotate(float angle, float radius)
	{
		// The angle is in degrees, measured from +y toward +x. For example, angle 90 with radius
		// 50 puts the arrow 50 right of the rest position at the same height.
		float x = DefaultArrowIndicatorPosition.x + radius * Mathf.Sin(angle * Mathf.Deg2Rad);
		float y = DefaultArrowIndicatorPosition.y + radius * Mathf.Cos(angle * Mathf.Deg2Rad);
		UI.RepositionXY(ArrowIndicator, x, y);
	}
}
