/*
 * Holds the player's option flags, volumes, visibility distances and graphics-quality settings,
 * and serializes them as a versioned binary record. Graphics fields are derived from Unity's
 * current quality level by setDefaults. The constructor and SetDefaultQuality call it, and so does
 * Load when the saved level no longer matches. Load reads fields in the same order Save writes
 * them, skipping fields added after the stored version so older records still parse. It then
 * reconciles the loaded values with the device's present quality level.
 */
using UnityEngine;
using System;
using System.IO;
using UnityEngine.Cloud.Analytics;

public class PlayerSettingsData : ISerializable
{
    public bool AutomaticLootPickup = true;
    public bool AllowPlayerJump;
    public bool IsGrassVisible = true;
    public bool DisableMusicPlayback;
    public bool MuteSound;
    public bool ShowStaticObjectsShadows = true;
    public bool ShowDynamicObjectsShadows = true;
    public bool IsRetinaGraphicsQuality;
    public bool ShowSecondaryFireButton;
    public bool ThrowViaDoubleTap;
    public bool AllowThrowablesAutoAim = true;
    public bool AllowCraftSpeedup;
    public bool AutoLootPickup = true;
    public bool IsInCompatibilityMode;
    public bool UseTwelveHourFormat;
    public bool ShowCommodityConstructionsOnMap = true;
    public bool ShowCommonConstructionsOnMap = true;
    public bool ShowHuntingConstructionsOnMap = true;
    public bool ShowIndustrialConstructionsOnMap = true;
    public bool ShowPlaceholdersOnMap = true;
    public int MusicVolumePercent = 100;
    public int AmbientVolumePercent = 100;
    public int VisibilityDistance = 80;
	public bool AllowSSAO = true;
	public bool AllowEffects = true;
	public bool AllowShadows = true;
	public int MouseSensitivity = 4;

	public static int CompatibilityModeDistance = 150;

    /// <summary>
    /// Setting this pushes the distance to FPSPlayer's interactive range and to VisibilityDistance,
    /// and to GridStreaming's streaming radius once that is initialized. Load assigns the backing
    /// field directly, so none of that propagation happens on load.
    /// </summary>
    public int GlobalVisibilityDistance
    {
        get
        {
            return globalVisibilityDistance;
        }
        set
        {
            globalVisibilityDistance = value;
            FPSPlayer.StandaloneModeInteractiveObjectsRange = value;
            VisibilityDistance = value;
            if(GridStreaming.IsInitialied)
            {
                GridStreaming.S.visibilityRadius = value;
            }
        }
    }

    public GraphicsQualityTypes GraphicsQuality
    {   
        get
        {
            return graphicsQuality;
        }
        set
        {
            graphicsQuality = value;
        }
    }

    public AATypes AntiAliasingType;
    public RenderTextureQualities RenderTextureQuality;
    public int GrassVisibilityDistance;
    public int VSyncCount;
    /// <summary>
    /// Backing value for GlobalVisibilityDistance, saved and restored separately from
    /// VisibilityDistance.
    /// </summary>
    private int globalVisibilityDistance = 80;

    /// <summary>
    /// Quality level the derived graphics fields were last computed for. It is saved so Load can
    /// tell whether the device's level has changed since.
    /// </summary>
    private int currentQuality = -1;
    private GraphicsQualityTypes graphicsQuality = GraphicsQualityTypes.MEDIUM;

    /// <summary>
    /// Format version written at the head of every record; Load uses the stored value to decide
    /// which later-added fields are present.
    /// </summary>
    private byte version = 9;
    
    public PlayerSettingsData()
    {
        bool isIpad1Or2 = Useful.IsObsoleteIPad();
        bool isIpad3 = Useful.IsIpad3();
        IsGrassVisible = !isIpad1Or2 && !Useful.IsIphone4();
        IsRetinaGraphicsQuality = false; 

        IsRetinaGraphicsQuality = !UIRoot.IsHighQuality;
        IsRetinaGraphicsQuality = true;
        VisibilityDistance = Useful.IsJunkDevice() ? GameSettings.S.iPad3VisibilityDistance : GameSettings.S.DefaultVisibilityDistance;
        VisibilityDistance = GlobalVisibilityDistance;
        // Records the current level, then derives grass distance, effects, shadows, SSAO,
        // anti-aliasing and vsync from it.
        currentQuality = QualitySettings.GetQualityLevel();
        setDefaults();
    }

    /// <summary>
    /// Picks a Unity quality level from the GPU's device ID by checking the configured ID sets in
    /// order. The first set containing the ID wins, and if none does the level stays as it is.
    /// Render-texture quality is forced only for GPUs in the two low sets; otherwise it keeps its
    /// value. The derived settings are then recomputed for whatever level results.
    /// </summary>
    public void SetDefaultQuality()
    {
        GameSettings gameSettings = GameSettings.S; 
        int gpuId = SystemInfo.graphicsDeviceID;

        if(gameSettings.StandaloneQualityBeautifulGPUIdentifiersSet.Contains(gpuId))
        {
            QualitySettings.SetQualityLevel(4);
        }
        else if(gameSettings.StandaloneQualityFantasticGPUIdentifiersSet.Contains(gpuId))
        {
            QualitySettings.SetQualityLevel(5);
        }
        else if(gameSettings.StandaloneQualityFastGPUIdentifiersSet.Contains(gpuId))
        {
            QualitySettings.SetQualityLevel(1);
        }
        else if(gameSettings.StandaloneQualityFastestGPUIdentifiersSet.Contains(gpuId))
        {
            QualitySettings.SetQualityLevel(0);
        }
        else if(gameSettings.StandaloneQualityGoodGPUIdentifiersSet.Contains(gpuId))
        {
            QualitySettings.SetQualityLevel(3); 
        }
        else if(gameSettings.StandaloneQualitySimpleGPUIdentifiersSet.Contains(gpuId))
        {
            QualitySettings.SetQualityLevel(2);
        }

        if(gameSettings.StandaloneLowestRTQualityGPUIdentifiersSet.Contains(gpuId))
        {
            RenderTextureQuality = RenderTextureQualities.FORCE_1366_x_768;
        }
        else if(gameSettings.StandaloneLowRTQualityGPUIdentifiersSet.Contains(gpuId))
        {
            RenderTextureQuality = RenderTextureQualities.FORCE_1920_x_1080;
        }

        setDefaults();
    }

    /// <summary>
    /// Derives graphics settings from the active quality level, using thresholds on the raw level.
    /// At 3, effects and shadows are on, SSAO is off and anti-aliasing is FAST_APPROXIMATE. At 1,
    /// all three are off and anti-aliasing is NONE. A level that matches no Qualities case leaves
    /// GrassVisibilityDistance unchanged.
    /// </summary>
    private void setDefaults()
    {
        int qualityLevel = QualitySettings.GetQualityLevel();
        Qualities q = (Qualities)qualityLevel;
        switch(q)
        {
            case Qualities.BEAUTIFUL:
                GrassVisibilityDistance = 30;
                break; 
            case Qualities.FANTASTIC:
                GrassVisibilityDistance = 50;
                break;
            case Qualities.FAST:
                GrassVisibilityDistance = 5;
                break;
            case Qualities.FASTEST:
                GrassVisibilityDistance = 0;
                break;
            case Qualities.GOOD:
                GrassVisibilityDistance = 20;
                break;
            case Qualities.SIMPLE:
                GrassVisibilityDistance = 10;
                break;
        }

        AllowEffects = (qualityLevel >= 3);
        AllowShadows = (qualityLevel >= 2);
        AllowSSAO = (qualityLevel >= 4);

        AntiAliasingType = (qualityLevel < 3) ? AATypes.NONE : AATypes.FAST_APPROXIMATE;
        // Copies Unity's current vsync count so it is saved together with the level it belongs to.
        VSyncCount = QualitySettings.vSyncCount;

        currentQuality = qualityLevel;
    }

    public void SetPickupMode(bool bAutomatic)
    {
        // Returns early when nothing changes, so the analytics event is sent only when the mode
        // actually flips.
        if(AutoLootPickup == bAutomatic)
        {
            return;
        }

        AutoLootPickup = bAutomatic;
        ReportPickupModeChange();
    }

    public void ReportPickupModeChange()
    {
        string eventName = AutoLootPickup ? "Auto pickup mode set" : "Manual pickup mode set";
        UnityAnalytics.SendCustomEvent(eventName);
    }

    /// <summary>
    /// Field order here is the wire format, and Load reads the same sequence. A new field must be
    /// placed and version-gated consistently in both methods. Enums are written as single bytes.
    /// </summary>
    public void Save(BinaryWriter writer)
    {
        writer.Write(version);

        writer.Write(AllowPlayerJump);
        writer.Write(AutomaticLootPickup);
        writer.Write(DisableMusicPlayback);
        writer.Write(IsGrassVisible);
        writer.Write(MuteSound);
        writer.Write(ShowStaticObjectsShadows);
        writer.Write(ShowDynamicObjectsShadows);
        writer.Write(IsRetinaGraphicsQuality);
        writer.Write(ShowSecondaryFireButton);
        writer.Write(ThrowViaDoubleTap);
        writer.Write(AllowThrowablesAutoAim);
        writer.Write(AllowCraftSpeedup);

        writer.Write(AutoLootPickup);
        writer.Write(IsInCompatibilityMode);
        writer.Write(UseTwelveHourFormat);

        writer.Write(ShowCommodityConstructionsOnMap);
        writer.Write(ShowCommonConstructionsOnMap);
        writer.Write(ShowHuntingConstructionsOnMap);
        writer.Write(ShowIndustrialConstructionsOnMap);
        writer.Write(ShowPlaceholdersOnMap);
        writer.Write(MusicVolumePercent);
        writer.Write(AmbientVolumePercent);
        writer.Write(VisibilityDistance);

        writer.Write(AllowSSAO);
        writer.Write(AllowEffects);
        writer.Write(AllowShadows);
        writer.Write((byte)AntiAliasingType);
        writer.Write((byte)RenderTextureQuality);
        writer.Write(GrassVisibilityDistance);
        writer.Write(MouseSensitivity);
        writer.Write(VSyncCount);
        writer.Write(globalVisibilityDistance);
        writer.Write(currentQuality);

        writer.Write((byte)GraphicsQuality);
    }

    public void Load(BinaryReader reader)
    {
        // Fields up to AllowCraftSpeedup are read unconditionally because every version contains
        // them; later groups are gated by the version that introduced them.
        byte version = reader.ReadByte();

        AllowPlayerJump = reader.ReadBoolean();
        AutomaticLootPickup = reader.ReadBoolean();
        DisableMusicPlayback = reader.ReadBoolean();
        IsGrassVisible = reader.ReadBoolean();
        MuteSound = reader.ReadBoolean();
        ShowStaticObjectsShadows = reader.ReadBoolean();
        ShowDynamicObjectsShadows = reader.ReadBoolean();
        IsRetinaGraphicsQuality = reader.ReadBoolean();
        ShowSecondaryFireButton = reader.ReadBoolean();
        ThrowViaDoubleTap = reader.ReadBoolean();
        AllowThrowablesAutoAim = reader.ReadBoolean();
        AllowCraftSpeedup = reader.ReadBoolean();
        
        if(version >= 2)
        {
            AutoLootPickup = reader.ReadBoolean();
            IsInCompatibilityMode = reader.ReadBoolean();
        }
        if(version >= 7)
        {
            UseTwelveHourFormat = reader.ReadBoolean();
        }
        
        ShowCommodityConstructionsOnMap = reader.ReadBoolean();
        ShowCommonConstructionsOnMap = reader.ReadBoolean();
        ShowHuntingConstructionsOnMap = reader.ReadBoolean();
        ShowIndustrialConstructionsOnMap = reader.ReadBoolean();
        ShowPlaceholdersOnMap = reader.ReadBoolean();
        MusicVolumePercent = reader.ReadInt32();
        AmbientVolumePercent = reader.ReadInt32();
        VisibilityDistance = reader.ReadInt32();
        
        // Everything in this block, including globalVisibilityDistance, is absent from records
        // older than version 3. For those records, the fields keep whatever values they had before
        // Load.
        if(version >= 3)
        {
            AllowSSAO = reader.ReadBoolean();

            if(version >= 4)
            {
                AllowEffects = reader.ReadBoolean();
                AllowShadows = reader.ReadBoolean();
            }

            AntiAliasingType = (AATypes)reader.ReadByte();

            // Version 9 inserted the render-texture byte here, between anti-aliasing and grass
            // distance, matching its position in Save.
            if(version >= 9)
            {
                RenderTextureQuality = (RenderTextureQualities)reader.ReadByte();
            }

            if(version >= 5)
            {
                GrassVisibilityDistance = reader.ReadInt32();
            }

            if(version >= 6)
            {
                MouseSensitivity = reader.ReadInt32();
            }

            if(version >= 8)
            {
                VSyncCount = reader.ReadInt32();
            }

            globalVisibilityDistance = reader.ReadInt32();

            if(version >= 8)
            {
                currentQuality = reader.ReadInt32();
            }
        }

        // If the device's quality level differs from the saved one (for example saved at 3, now at
        // 1), the loaded graphics fields are recomputed for the new level. If it matches, the
        // saved vsync count is applied to Unity. Records older than version 8 leave currentQuality
        // as it was before Load, so for them the outcome depends on that prior value.
        int qualityLevel = QualitySettings.GetQualityLevel();
        if(qualityLevel != currentQuality)
        {
            setDefaults();
        }
        else
        {
            QualitySettings.vSyncCount = VSyncCount;
        }

        // GraphicsQuality is the last byte Save writes, so it is read after the quality
        // reconciliation, and only for records of version 1 or later.
        if(version >= 1)
        {
            GraphicsQuality = (GraphicsQualityTypes)reader.ReadByte();
        }
    }
}
