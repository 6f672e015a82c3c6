/*
 * Base class for UI windows whose open, close, hide and restore transitions animate panel alpha,
 * position and scale. StartAnimation sets up the interpolators and ticks once, and Update keeps
 * ticking while IsAnimating is true. When all interpolators have stopped, the window reports to
 * UIWindowsManager.ReportWindowAnimationFinish. The interpolators are static, so every window
 * shares one alpha, one position and one scale state. Closing and destruction are routed through
 * UIWindowsManager.
 */
using UnityEngine;
using System;

public abstract class UIWindow : CachedMonoBehaviour, ISupportGamePad {
    public UIAtlas[] AtlasesToUnload;

    /// <summary>
    /// Fetched on first access and cached afterwards.
    /// </summary>
    public UIPanel WindowPanel {
        get { 
            if (windowPanel == null) {
                windowPanel = GetComponent<UIPanel>();
            }
            return windowPanel;
        }
    }

    public bool IsAnimating { get; protected set; }
    public AnimationTypes CurrentAnimationType { get { return curAnimationType; } }

    private UIAnchor[] anchors;
    private UIPanel windowPanel;
    private System.Type type;
    /// <summary>
    /// Static, so all UIWindow instances read and restart the same interpolator state.
    /// </summary>
    private static CustomInterpolator alphaInterpolator = new CustomInterpolator(0f, 0f, 0f, true);
    private static CustomInterpolator positionInterpolator = new CustomInterpolator(0f, 0f, 0f, true);
    private static CustomInterpolator scaleInterpolator = new CustomInterpolator(0f, 0f, 0f, true);
    protected AnimationActions curAnimationAction;
    protected AnimationTypes curAnimationType;
    private bool bVisible = true;

    public virtual bool Visible {
        get {
            return bVisible; 
        }
        set { 
            bVisible = value; 
        }
    }

    public Type GetWindowType() {
        return type;
    }

    protected virtual void Update() {
        if (IsAnimating) {
            tickAnimation();
        }
    }

    public virtual void Close(AnimationTypes animationType) {
        UIWindowsManager.CloseWindow(this, animationType, false);
    }

    /// <summary>
    /// Reuses the animation type from the last StartAnimation call.
    /// </summary>
    public void Close() {
        Close(curAnimationType);
    }

    public virtual int GetMinDepth() {
        return WindowPanel.depth;
    }

    public virtual void OnAndroidBackButtonClick() {
        Close(curAnimationType);
    }

    public virtual bool IsEmbedded() {
        return false;
    }

    public bool IsActive() {
        // A window counts as active only when it is not animating and it is the manager's top
        // window.
        return !IsAnimating && UIWindowsManager.TopWindow == this;
    }

    protected virtual void Awake() {
        anchors = GetComponentsInChildren<UIAnchor>();
        type = GetType();
        
        // Paired with the unsubscribe in OnDestroy.
        UICamera.onScreenResize += onScreenResize;
    }

    protected virtual void OnDestroy() {
        UICamera.onScreenResize -= onScreenResize;

        UIWindowsManager.OnWindowDestroy(this);
    }

    public virtual void StartAnimation(AnimationActions animationAction, AnimationTypes animationType) {
        // NONE records the type and reports the finish at once, without changing
        // curAnimationAction or ticking.
        if (animationType == AnimationTypes.NONE) {
            curAnimationType = animationType;
            UIWindowsManager.ReportWindowAnimationFinish(this, animationAction);
            return;
        }

        if (animationType == AnimationTypes.RANDOM) {
            // The integer Range excludes its upper bound, so only the values declared before
            // RANDOM, LEFT through FADE_AND_SCALE, can be picked.
            animationType = (AnimationTypes)UnityEngine.Random.Range(0, (int)AnimationTypes.RANDOM);
        }
        
        curAnimationAction = animationAction;
        curAnimationType = animationType;
        // Alpha animates for every type; position animates only for the four directional types,
        // and scale only for FADE_AND_SCALE.
        alphaInterpolator.SetCurve(UIAnimationCurves.Instance.UIWindowAlphaFadingCurve, true);
        alphaInterpolator.Start();

        if (animationType != AnimationTypes.FADE && animationType != AnimationTypes.FADE_AND_SCALE) {
            AnimationCurve animCurve = null;

            switch (animationType) {
                case AnimationTypes.LEFT:
                case AnimationTypes.RIGHT:
                    animCurve = UIAnimationCurves.Instance.UIWindowHorizontalTransitionCurve;
                    break;
                case AnimationTypes.TOP:
                case AnimationTypes.BOTTOM:
                    animCurve = UIAnimationCurves.Instance.UIWindowVerticalTransitionCurve;
                    break;
            }

            positionInterpolator.SetCurve(animCurve, true);
            positionInterpolator.Start();
        }

        for (int i = 0; i < anchors.Length; i++) {
            anchors[i].ForceStart();
        }

        if (animationType == AnimationTypes.FADE_AND_SCALE) {
            scaleInterpolator.SetCurve(UIAnimationCurves.Instance.UIWindowScaleCurve, false);
            scaleInterpolator.Start();
        }

        IsAnimating = true;
        
        // The first tick runs immediately so the starting alpha, position and scale apply in the
        // same frame.
        tickAnimation();
    }

    protected virtual void tickAnimation() {
        // Closing and hiding play the animation backwards: alpha and scale use TargetValue minus
        // the value.
        bool hide = curAnimationAction == AnimationActions.WINDOW_CLOSURE || curAnimationAction == AnimationActions.WINDOW_HIDING;

        if (alphaInterpolator.IsActive) {
            float v = alphaInterpolator.GetValue();
            if (hide) {
                v = alphaInterpolator.TargetValue - v;
            }
            WindowPanel.alpha = v;
        }

        if (positionInterpolator.IsActive) {
            switch (curAnimationType) {
                case AnimationTypes.LEFT:
                case AnimationTypes.RIGHT: {
                    // With the interpolator going from 0 to 1, showing RIGHT moves x from W to 0,
                    // which LEFT negates to start at -W; hiding RIGHT moves x from 0 to W.
                    float width = hide ? UIRoot.Root.activeWidth : -UIRoot.Root.activeWidth;
                    float xDestPos = hide ? 0 : 1f;
                    float x = width * (positionInterpolator.GetValue() - xDestPos);

                    if (curAnimationType == AnimationTypes.LEFT) {
                        x = -x;
                    }
                    
                    Useful.RepositionX(WindowPanel.cachedTransform, x);
                    break;
                }
                case AnimationTypes.TOP:
                case AnimationTypes.BOTTOM: {
                    // Showing BOTTOM moves y from -H to 0, and TOP negates this to start at +H;
                    // hiding BOTTOM moves y from 0 to -H.
                    float height = hide ? -UIRoot.Root.activeHeight : UIRoot.Root.activeHeight;
                    float yDestPos = hide ? 0 : 1f;
                    float y = height * (positionInterpolator.GetValue() - yDestPos);

                    if (curAnimationType == AnimationTypes.TOP) {
                        y = -y;
                    }

                    Useful.RepositionY(WindowPanel.cachedTransform, y);
                    break;
                }
            }
        }

        if (scaleInterpolator.IsActive) {
            float scale = scaleInterpolator.GetValue();

            if (hide) {
                scale = scaleInterpolator.TargetValue - scale;
            }

            if (scale < 0.0001f) { // To avoid weird transformation pivot errors
                scale = 0.0001f;
            }

            Useful.SetScale(CachedTransform, scale, scale, scale);
        }
        
        // Finishes once all three interpolators are idle; clearing IsAnimating first means the
        // manager is notified only once.
        if (IsAnimating && !alphaInterpolator.IsActive && !positionInterpolator.IsActive && !scaleInterpolator.IsActive) {
            IsAnimating = false;
            UIWindowsManager.ReportWindowAnimationFinish(this, curAnimationAction);
        }
    }

    protected virtual void onScreenResize() {
        // Rebuilds the box colliders under this window after the screen size changes.
        UI.ForceUpdateBoxColliders(CachedGameObject);
    }

    public enum AnimationActions {
        WINDOW_OPENING,
        WINDOW_CLOSURE,
        WINDOW_RESTORING,
        WINDOW_HIDING
    }

    /// <summary>
    /// RANDOM must stay after the concrete types, because its numeric value is the exclusive bound
    /// for the random pick.
    /// </summary>
    public enum AnimationTypes {
        LEFT,
        RIGHT,
        TOP,
        BOTTOM,
        FADE,
        FADE_AND_SCALE,
        RANDOM,
        NONE
    }
}
