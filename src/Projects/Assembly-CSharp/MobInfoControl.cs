/*
 * A left click stores this control's MobID in the static MobInfoWindow.MobID and opens that window
 * with a fade-and-scale animation. Depth reports ActualDepth.
 */
using UnityEngine;

public class MobInfoControl : UIControl
{
    public int ActualDepth;

	public BoxCollider2D Collision;

    public UISprite Underline;

    public int MobID = -1;

    public override int Depth
    {
        get { return ActualDepth; }
    }

    public override void onClick()
	{
        if (UICamera.currentKey != KeyCode.Mouse0)
        {
            return;
        }

        MobInfoWindow.MobID = MobID;
        UIWindowsManager.OpenWindow<MobInfoWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
	}
}
