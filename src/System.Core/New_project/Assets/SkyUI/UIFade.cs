/*
 * Keeps a full-screen UISprite sized to the UIRoot's active width and height, set in Awake and
 * again on every screen resize.
 */
using UnityEngine;

public class UIFade : MonoBehaviour
{
  public UISprite Fade;

  public static UIFade AddToScene()
  {
    return UI.AddUIObject<UIFade>(UICamera.list[0].CachedGameObject, "UI/Global/UIFade");
  }

  private void Awake()
  {
    Fade.width  = UIRoot.Root.activeWidth;
    Fade.height = UIRoot.Root.activeHeight;
    // OnDestroy removes this handler, so a destroyed fade is not called back.
    UICamera.onScreenResize += onScreenResize;
  }

  private void OnDestroy()
  {
    UICamera.onScreenResize -= onScreenResize;
  }

  private void onScreenResize()
  {
    Fade.width  = UIRoot.Root.activeWidth;
    Fade.height = UIRoot.Root.activeHeight;
  }
}
