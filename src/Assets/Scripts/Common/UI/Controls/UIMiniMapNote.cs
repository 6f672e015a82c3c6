/*
 * Pairs a minimap icon with a label; Visible toggles both and reports the icon's state.
 */
using UnityEngine;

public class UIMiniMapNote : CachedMonoBehaviour 
{
	public UISprite		Icon;
	public UILabel		Label;

	public bool			Visible
	{
		get { return Icon.Visible; }
		set
		{
			Icon.Visible	= value;
			Label.Visible	= value;
		}
	}
}
