/*
 * Full-screen shadow overlay: AddToScene places it under the first UI camera, stretches its
 * texture and collider and hides it.
 */
using UnityEngine;

public class UIShadowPanel : MonoBehaviour
{
	public UIPanel Panel;
	public UITexture Shadow;
	public BoxCollider2D Collision;

	bool bVisible = true;

	public bool Visible
	{
		get { return bVisible; }
		set
		{
			// Changes apply only when the value differs, which sets panel alpha and toggles the
			// input-blocking collider together.
			if (bVisible != value)
			{
				bVisible = value;
				this.Panel.alpha = (bVisible) ? 1.0f : 0.0f;
				this.Collision.enabled = bVisible;
			}
		}
	}

	public static UIShadowPanel AddToScene()
	{
		UIShadowPanel panel = UI.AddUIObject<UIShadowPanel>(UICamera.list[0].CachedGameObject, "UI/Global/ShadowPanel");
		UI.Stretch(panel.Shadow);
		UI.Stretch(panel.Collision);
		panel.Visible = false;
		
		return panel;
	}
}
