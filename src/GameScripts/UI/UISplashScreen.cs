using UnityEngine;

#if UNITY_STANDALONE || UNITY_EDITOR
public class UISplashScreen : CachedMonoBehaviour
{
	#region Controls
    public UITexture BackgroundTexture;
	#endregion
	
	#region Variables
	public static UISplashScreen Instance { get; private set; }
    #endregion
	
	#region Static methods
    public static void AddToScene()
    {
        Time.timeScale = 1.0f;
        UI.IsInputBlocked = true;

        Instance = UI.AddUIObject<UISplashScreen>(UICamera.list[0].CachedGameObject, "UI/Global/UISplashScreen_PC");
    }
    #endregion
    
    #region Variables
    private float   closureTime = -1.0f;

	private bool bClosing = false;
    #endregion
    
    #region Methods MonoBehaviour
    private void Awake()
    {
        BoxCollider2D   collider = GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(collider, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
        UICollisionControl  control = GetComponent<UICollisionControl>();
        control.onClickAction = (() => {close();});
        
        UI.AspectRatios aspectRatio = UI.GetAspectRatio();        
        UI.ConfigureBackgroundTexture(BackgroundTexture, aspectRatio);
        string path = "SplashScreen_4_3";
        switch (aspectRatio)
        {
            case UI.AspectRatios.ASPECT_RATIO_16_10:
                path = "SplashScreen_16_10";
                break;
            case UI.AspectRatios.ASPECT_RATIO_16_9:
                path = "SplashScreen_16_9";
                break;
        }
        
        UI.LoadDynamicTexture(BackgroundTexture, "/PC/" + path);
        
        closureTime = Time.time + GameSettings.S.StandaloneSplashScreenTTL;

        Instance = this;
    }
    
    private void Update()
    {		
		if (bClosing == false)
		{
			bool	anyKeyPressed = Input.anyKeyDown;
			if(anyKeyPressed)
			{
				if(UIGameMenu.Instance != null)
				{
					UIGameMenu.Instance.OnSplashScreenClosedViaHotKey();
				}
				close();
			}
			else if(Time.time >= closureTime)
			{
				close();
			}
		}
    }
    
    private void OnDestroy()
    {
        UITexturesManager.Unload(BackgroundTexture);

        UI.IsInputBlocked = false;

        Time.timeScale = 0f;

        Instance = null;
    }
    #endregion

    #region Work
    private void close()
    {
		bClosing = true;
        Destroy(CachedGameObject);
    }
    #endregion
}
#endif
