using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

[Serializable]
public enum TimeOfTheDay
{
    NONE,
    Morning,
    Day,
    Evening,
    Night
}

[Serializable]
public class DayController : MonoBehaviour 
{
    public const bool AllowSunShaftsEffect = false;
    public const byte MorningStart = 6;

	#region public parameters
	public Gradient DirectionalLightColor = new Gradient();
	public float DayLength = 600.0f;
	public int StartDay = 1;
	public int StartTime = 10;
    public Gradient SkyboxGradient = new Gradient();
    public Gradient FogColor = new Gradient();
    public Gradient AmbientLightColor = new Gradient();
    public AnimationCurve FogHeight = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 0.0f);
    public AnimationCurve FogFalloff = AnimationCurve.Linear(0.0f, 0.1f, 1.0f, 0.1f);
    public AnimationCurve FogDensity = AnimationCurve.Linear(0.0f, 5f, 1.0f, 5f);
	#endregion
	#region dbg parameters
	public float dbgFogHeight = 0.0f;
    public float dbgFogFalloff = 0.02f;
    public float dbgFogGDensity = -1.0f;
	#endregion
    #region Smooth Fog and Skybox
    private Color curFogColor = Color.white;
    private Color curSkyboxColor = Color.white;
    private float curFogHeight = 0;
    private float curFogFalloff = 0;
    private float curFogDensity = 0;
    #endregion

    #region low end device params
    public bool UsingLowendDevice = false; // set this to true if using low end device
    public Gradient LowendSkyboxGradient = new Gradient();
    public Gradient LowendFogColor = new Gradient();
    public Gradient LowendAmbientLightColor = new Gradient();
    public AnimationCurve LowendFogDistanceMult = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f);
    public AnimationCurve LowendFogDensity = AnimationCurve.Linear(0.0f, 0.03f, 1.0f, 0.03f);
    public AnimationCurve DirtyLensFlaresThreshold = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 0.3f);
    public AnimationCurve SunShaftIntensity = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 5.0f);
    public Gradient SunShaftColor = new Gradient();
    #endregion

    #region Time of the day
    TimeOfTheDay currentDayTime = TimeOfTheDay.NONE;
    [NonSerialized]
    [HideInInspector]
    public float timeLeft = -1.0f;
    bool dayIsSet = false;

    public Action<TimeOfTheDay> OnTimeOfTheDayChanged;
    #endregion

    #region SkydomeFrames
	public List<int> FrameHour = new List<int>();
	public List<Texture> FrameTex = new List<Texture>();
	public List<Flare> FrameFlares = new List<Flare>();
    public int CurrentFrameIndex { get; private set; }
    #endregion

    #region Shader params
    private Color defaultSkyboxTint = Color.white;
    private Color defaultSkyboxFog = Color.white;
    private int shaderPropIDTint = -1;
    private int shaderPropIDFog = -1;
    #endregion

    private string requestedMessage = null;
    public void Awake()
	{
		if(_S == null)
		{
			_S = this;
		}

        globalPlayerData = GlobalPlayerData.S;

        if (timeLeft < 0)
		   timeLeft = DayLength;

		initializeStartTime();
		skydomeObject = GameObject.Find("Skydome");
		if(skydomeObject != null)
		{
			skydomeTransform = skydomeObject.transform;
			skydomeRenderer = skydomeObject.GetComponent<MeshRenderer>();

			Material temp = skydomeRenderer.sharedMaterial;
			skydomeRenderer.sharedMaterial = new Material(temp);
			skydomeRenderer.sharedMaterial.CopyPropertiesFromMaterial(temp);
			skydomeRenderer.sharedMaterial.name = "SkyMatCopy";
		}
        UsingLowendDevice = Useful.IsJunkDevice() || GlobalPlayerData.S.Settings.IsInCompatibilityMode;

        if (UsingLowendDevice)
        {
            RenderSettings.fog = true;
            if (skydomeObject != null)
            {
                skydomeObject.SetActive(false);
            }
        }
        else
        {
            RenderSettings.fog = false;
            Camera.main.clearFlags = CameraClearFlags.SolidColor;
            Camera.main.farClipPlane = 2000;
        }
	}

    Debuffs.FoggyEffect myFog;
    GlobalPlayerData globalPlayerData;

	public void Start()
	{
        float time = StartTime / 24f + (1f - timeLeft / DayLength);
        if (time >= 1) time--;
        if (UsingLowendDevice)
        {
            myFog = new Debuffs.FoggyEffect(LowendFogDistanceMult.Evaluate(time), 10.0f, 0.0f, 1.0f);
            myFog.LastingForever = true;
            myFog.IsIsolated = true;
            GameClient.player.PlayerData.ApplyDebuff(myFog);
        }

        shaderPropIDTint = Shader.PropertyToID("_Tint");
        shaderPropIDFog = Shader.PropertyToID("_Fog");

        defaultSkyboxTint = RenderSettings.skybox.GetColor(shaderPropIDTint);
        defaultSkyboxFog = RenderSettings.skybox.GetColor(shaderPropIDFog);
    }

    #region New methods
    public byte CurrentHour
	{
		get
		{
			byte time = (byte)(StartTime + Mathf.FloorToInt(((1 - timeLeft / DayLength)) * 24));
			if(time > 23)
			{
				time -= 24;
			}
			return time;
		}
	}

	public float curMinutes
	{
		get
		{
			float time = (float)StartTime + ((1 - timeLeft / DayLength)) * 24;
			if (time >= 24)
				time -= 24;
			time *= 60;
			return time;
		}
	}

    public int CurrentFullTime
    {
        get
        {
            int day = GameClient.player.PlayerData.Day;
            var minutes = curMinutes;
            if (minutes < StartTime * 60 || timeLeft <= 0) day++;
            return day * 60 * 24 + Mathf.FloorToInt(minutes);
        }
    }

    public void SetCurrentTime(float time)
    {
        time /= 60;
        if (time < StartTime) time += 24;
        timeLeft = (1.0f - (time - StartTime) / 24f) * DayLength;
        updateTimeOfTheDay(CurrentHour,true);
    }

    public void SetLowendColors(Color fog, float fogDensity, float fogDistMult, Color skybox, Color ambient)
    {
        RenderSettings.fogDensity = fogDensity;
        myFog.SlowMultiplicator = fogDistMult;
        RenderSettings.fogColor = fog;
        RenderSettings.skybox.SetColor(shaderPropIDTint, skybox);
        RenderSettings.skybox.SetColor(shaderPropIDFog, fog);
        RenderSettings.ambientLight = ambient;
    }

    public void SetHighendColors(Color fog, float fogFalloff, float fogDensity, float fogHeight, Color skybox, Color ambient)
    {
        var cameraPos = FPSPlayer.Instance.mainCamera.transform.position;
        var fogAt = 0.001f * fogDensity * Mathf.Exp(-(cameraPos.y - fogHeight) * fogFalloff);
        Shader.SetGlobalVector("g_Fog_FogAtCam_Falloff", new Vector4(
            fogAt,
            fogFalloff,
            0,
            0
            )
            );
        Shader.SetGlobalVector("g_Fog_Color", new Vector4(fog.r, fog.g, fog.b, 0));
        Shader.SetGlobalVector("g_Fog_CamPos", new Vector4(cameraPos.x, cameraPos.y, cameraPos.z, 0));

        RenderSettings.fogColor = fog;
        RenderSettings.skybox.SetColor(shaderPropIDTint, skybox);
        RenderSettings.skybox.SetColor(shaderPropIDFog, fog);
        RenderSettings.ambientLight = ambient;

        Matrix4x4 cameraToWorld = FPSPlayer.Instance.mainCamera.cameraToWorldMatrix;

        Shader.SetGlobalVector("_Camera2World0", cameraToWorld.GetColumn(0));
        Shader.SetGlobalVector("_Camera2World1", cameraToWorld.GetColumn(1));
        Shader.SetGlobalVector("_Camera2World2", cameraToWorld.GetColumn(2));
        Shader.SetGlobalVector("_Camera2World3", cameraToWorld.GetColumn(3));
    }

	//added all updates to here, no need to run this in every MonoBehaviour's Update
	//and collect dependencies this way
	//because execution order doesn't matter
	public void Update()
	{
		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0)
		{
			timeLeft += DayLength;
			FPSPlayer.Instance.FinishCurrentDay();
		}

        updateTimeOfTheDay(CurrentHour, false);

        #region Ingame Notify Stuff
        if (requestedMessage != null && requestedMessage.Length > 0 &&
            !UIWindowsManager.IsAnimating &&
            UIWindowsManager.TopWindow == null && UIWindowsManager.IsStackEmpty &&
            QTEController.Instance == null && CraftController.Instance == null && PlaceholderPlacementController.Instance == null && IngameMenuController.Instance == null &&
            !FPSPlayer.ReportCorruptedGlobalSave && !FPSPlayer.ReportCorruptedSave && !FPSPlayer.ReportSaveVersionsMismatch &&
            !FPSPlayer.ReportSuccessfulIAPTransactionsRecovery && !FPSPlayer.ReportFailedIAPTransactionsRecovery && !FPSPlayer.IsHorrificDeath)
        {
            UIMessageBox.Show(new UIMessageBoxSettings()
            {
                Mode = UIMessageBox.Modes.OK,
                Message = Locale.Instance.Get(requestedMessage),
                LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
            });
            requestedMessage = null;
        }
        #endregion

        var currentFloatTime = StartTime / 24f + (1 - timeLeft / DayLength);
        var curFloatTimeInteger = (int)currentFloatTime;
        currentFloatTime -= curFloatTimeInteger;
        if (currentFloatTime < 0) currentFloatTime += 1;

        bool isDarkNight = GameClient.player.PlayerData.IsDarkNight;

        var ssaoEnabler = SSAOEnabler.Instance;
        if (globalPlayerData.Settings.AllowSSAO)
        {
            var baseIntencity = 0.77f;
            var curHour = CurrentHour;
            var dayAnim = currentFloatTime * 24 - curHour;
            if(isDarkNight || curHour >= 23 || curHour < 5)
            {
                baseIntencity = 0;
            }
            else if(curHour >= 22 && curHour < 23)
            {
                baseIntencity *= 1-dayAnim;
            }
            else if(curHour >= 5 && curHour < 6)
            {
                baseIntencity *= dayAnim;
            }
            ssaoEnabler.SetSESSAOOcclusionIntensity(baseIntencity);
        }

        if(globalPlayerData.Settings.AllowEffects)
        {
            var lensThr = DirtyLensFlaresThreshold.Evaluate(currentFloatTime);
            ssaoEnabler.SetLensFlareThreshold(lensThr);
        }

        ShadowsEnabler.DirectionalLight.color = DirectionalLightColor.Evaluate(currentFloatTime);

        if (!OutburstController.isInstantiated()
            || !OutburstController.S.IsStarted
            || !OutburstController.S.IsInOutburst)
        {
            var dni = isDarkNight ? DarkNightSettings.Instance : null;
            if(UsingLowendDevice)
            {
                if(!isInMist && isOutOfMist)
                {
                    curFogColor = LowendFogColor.Evaluate(currentFloatTime);
                    curFogDensity = LowendFogDensity.Evaluate(currentFloatTime);
                    curFogHeight = LowendFogDistanceMult.Evaluate(currentFloatTime);
                    curSkyboxColor = LowendSkyboxGradient.Evaluate(currentFloatTime);
                }
                SetLowendColors(curFogColor, curFogDensity, curFogHeight, curSkyboxColor,
                    LowendAmbientLightColor.Evaluate(currentFloatTime));
            }
            else if(dbgFogGDensity >= 0)
            {
                SetHighendColors((isDarkNight ? dni.FogColor : FogColor).Evaluate(currentFloatTime), dbgFogFalloff, dbgFogGDensity, dbgFogHeight,
                    (isDarkNight ? dni.SkyboxGradient : SkyboxGradient).Evaluate(currentFloatTime),
                    (isDarkNight ? dni.AmbientLightColor : AmbientLightColor).Evaluate(currentFloatTime));

            }
            else
            {
                if (!isInMist && isOutOfMist)
                {
                    curFogHeight = (isDarkNight ? dni.FogHeight : FogHeight).Evaluate(currentFloatTime);
                    curFogFalloff = (isDarkNight ? dni.FogFalloff : FogFalloff).Evaluate(currentFloatTime);
                    curFogDensity = (isDarkNight ? dni.FogDensity : FogDensity).Evaluate(currentFloatTime);
                    curSkyboxColor = (isDarkNight ? dni.SkyboxGradient : SkyboxGradient).Evaluate(currentFloatTime);
                    curFogColor = (isDarkNight ? dni.FogColor : FogColor).Evaluate(currentFloatTime);
                }
                SetHighendColors(curFogColor, curFogFalloff, curFogDensity, curFogHeight,
                    curSkyboxColor,
                    (isDarkNight? dni.AmbientLightColor : AmbientLightColor).Evaluate(currentFloatTime));
            }
        }

        CurrentFrameIndex = -1;
		if (skydomeObject != null && !UsingLowendDevice)
		{
			Vector3 pos = FPSPlayer.Instance.mainCamTransform.position;
			pos.y = skydomeTransform.position.y;
			skydomeTransform.position = pos;

			if(skydomeRenderer != null)
			{
				if(FrameHour.Count <= FrameTex.Count)
				{
					float timebase = (24f) * currentFloatTime;

					float K = 0f;

					for(int i = 0; i < FrameHour.Count; i++)
					{
						float start = FrameHour[i];
						float end = (i != FrameHour.Count -1 ) ? (float)FrameHour[i+1] : (float)FrameHour[0];
						if(end<start)
						{
							if(timebase <= start)
								start = start-24f;
							else
								end = end+24f;
						}

						if(timebase >= start && timebase < end)
						{
							Texture tex0 = FrameTex[i];
							Texture tex1 = (i != FrameTex.Count -1 ) ? FrameTex[i+1] : FrameTex[0];
							

							K = (timebase - start)/(end-start);

							if(skyTex0 != tex0)
							{
								skyTex0 = tex0;
								skydomeRenderer.sharedMaterial.SetTexture("_Tex0", skyTex0);
								if(TasharenWater.Instance != null)
									TasharenWater.Instance.mRen.sharedMaterial.SetTexture("_SkyTex", skyTex0);
							}

							if(skyTex1 != tex1)
							{
								skyTex1 = tex1;
								skydomeRenderer.sharedMaterial.SetTexture("_Tex1", skyTex1);
								if(TasharenWater.Instance != null)
									TasharenWater.Instance.mRen.sharedMaterial.SetTexture("_SkyTex2", skyTex1);
							}

							skydomeRenderer.sharedMaterial.SetFloat("_BlendK", K);

							if(TasharenWater.Instance != null)
								TasharenWater.Instance.mRen.sharedMaterial.SetFloat("_BlendK", K);

                            CurrentFrameIndex = i;
							break;
						}
					}
				}
			}

		}
    }

    GameObject skydomeObject;
    Transform skydomeTransform;
    MeshRenderer skydomeRenderer;
    Texture skyTex0, skyTex1;

    public void ResetStartTime()
    {
        initializeStartTime();
        timeLeft = DayLength;
        updateTimeOfTheDay(CurrentHour, true);
    }

    void initializeStartTime()
	{
		MapDescription mapDescription = MapsDescriptions.S.GetMapByID ( GlobalPlayerData.S.CurrentMapID );
		if (mapDescription == null)
		{
			Debug.LogError ("Unknown map id is used, so daytime is not loaded: " + GlobalPlayerData.S.CurrentMapID );
		}
		else
		{
			StartTime = mapDescription.DayTime;
		} 

		if(StartTime < 0 || StartTime >= 24)
		{
			Debug.LogError("Used starttime is wrong: " + StartTime + ". Using default.");
			StartTime = 6;
		}
	}

	private void updateTimeOfTheDay(int hour, bool withCheat)
	{
		if (hour >= 6 && hour < 10)
		{
            if (!withCheat) CurrentDayTime = TimeOfTheDay.Morning;
			else currentDayTime = TimeOfTheDay.Morning;
		}
		else
			if (hour >= 10 && hour < 20)
			{
                if (!withCheat) CurrentDayTime = TimeOfTheDay.Day;
                else currentDayTime = TimeOfTheDay.Day;
            }
			else
				if (hour >= 20 && hour < 22)
				{
                    if (!withCheat) CurrentDayTime = TimeOfTheDay.Evening;
                    else currentDayTime = TimeOfTheDay.Evening;

                }
				else
				{
                    if (!withCheat) CurrentDayTime = TimeOfTheDay.Night;
                    else currentDayTime = TimeOfTheDay.Night;
                }
	}

    public TimeOfTheDay CurrentDayTime
    {
        get
        {
            return currentDayTime;
        }
        set
        {
            if(currentDayTime!=value)
            {
                currentDayTime = value;
                if (OnTimeOfTheDayChanged != null) OnTimeOfTheDayChanged(currentDayTime);
            }
        }
    }

	public int TimeDiff(byte prevDay, float min)
	{
        if (min < StartTime * 60) prevDay++;

        var curTimeMin = curMinutes;
        var cDay = GameClient.player.PlayerData.Day;
        if (curTimeMin < StartTime * 60) cDay++;

		int diff = (cDay - prevDay) * 60 * 24 
					+ Mathf.FloorToInt(curTimeMin - min) ;

		return diff;
	}

	public void SleepHours(int amount)
	{
		int curHour = CurrentHour;

		int finishHour = curHour + amount;
		if(finishHour >= 24)
			finishHour -= 24;

		//dont skip from night till morning
		if(finishHour >= 6 && CurrentHour < 6)
		{
			amount = 6 - curHour;
			if(amount < 0)
				amount+=24;
		}

		float timeSub = (float)amount / 24 * DayLength;
		MasterSpawner.S.SkipHours((byte)amount);

		timeLeft -= timeSub;
        GameClient.player.OnSkippedHours((byte)amount);
        GameClient.player.tasksManager.OnSkippedHours((byte)amount);
    }

    public void SkipHours(byte amount)
    {
        MasterSpawner.S.SkipHours(amount);
        if (OutburstController.S != null)
            OutburstController.S.SkipHours(amount);

        timeLeft -= DayLength * amount / 24;

        while (timeLeft <= 0)
        {
			timeLeft += DayLength;
			FPSPlayer.Instance.FinishCurrentDay();
		}

        GameClient.player.OnSkippedHours(amount);
        GameClient.player.tasksManager.OnSkippedHours(amount);
    }

    #endregion

    #region static instance and methods
    static DayController _S = null;
	public static DayController S
	{
		get 
		{
			if(_S == null)
			{
				_S = FindObjectOfType<DayController>();
			}
			return _S;
		}
	}

    #region Mist events
    IEnumerator StartMistHighendCoroutine(MistEvent applyMe)
    {
        if (!isInMist)
        {
            isInMist = true;
            isOutOfMist = true;
            while (isInMist)
            {
                curFogHeight = Mathf.Lerp(curFogHeight, applyMe.FogHeight, applyMe.FogHeightSpeed * Time.deltaTime);
                curFogFalloff = Mathf.Lerp(curFogFalloff, applyMe.FogFalloff, applyMe.FogFalloffSpeed * Time.deltaTime);
                curFogDensity = Mathf.Lerp(curFogDensity, applyMe.FogDensity, applyMe.FogDensity * Time.deltaTime);
                curFogColor = Color.Lerp(curFogColor, applyMe.FogColor, applyMe.ColorSpeed * Time.deltaTime);
                curSkyboxColor = Color.Lerp(curSkyboxColor, applyMe.SkyboxColor, applyMe.ColorSpeed * Time.deltaTime);
                yield return new WaitForEndOfFrame();
            }
        }
    }

    IEnumerator EndMistHighendCoroutine(float heightSpeed, float falloffSpeed, float densitySpeed, float colorSpeed)
    {
        if (isInMist)
        {
            isInMist = false;
            isOutOfMist = false;

            while (!isInMist && !isOutOfMist)
            {
                var curFloatTime = StartTime / 24f + (1 - timeLeft / DayLength);
                var curFloatTimeInteger = (int)curFloatTime;
                curFloatTime -= curFloatTimeInteger;
                if (curFloatTime < 0) curFloatTime += 1;

                var trgHeight = FogHeight.Evaluate(curFloatTime);
                var trgFalloff = FogFalloff.Evaluate(curFloatTime);
                var trgDensity = FogDensity.Evaluate(curFloatTime);
                var trgFogColor = FogColor.Evaluate(curFloatTime);
                var trgSkyboxColor = SkyboxGradient.Evaluate(curFloatTime);

                curFogHeight = Mathf.Lerp(curFogHeight, trgHeight, heightSpeed * Time.deltaTime);
                curFogFalloff = Mathf.Lerp(curFogFalloff, trgFalloff, falloffSpeed * Time.deltaTime);
                curFogDensity = Mathf.Lerp(curFogDensity, trgDensity, densitySpeed * Time.deltaTime);
                curFogColor = Color.Lerp(curFogColor, trgFogColor, colorSpeed * Time.deltaTime);
                curSkyboxColor = Color.Lerp(curSkyboxColor, trgSkyboxColor, colorSpeed * Time.deltaTime);

                isOutOfMist = Mathf.Abs(curFogHeight - trgHeight) +
                    Mathf.Abs(curFogFalloff - trgFalloff) +
                    Mathf.Abs(curFogDensity - trgDensity) < 0.05f;
                yield return new WaitForFixedUpdate();
            }
        }
    }

    IEnumerator StartMistLowendCoroutine(MistEvent applyMe)
    {
        if (!isInMist)
        {
            isInMist = true;
            isOutOfMist = true;
            while (isInMist)
            {
                curFogHeight = Mathf.Lerp(curFogHeight, applyMe.LowendFogDistance, applyMe.LowendFogDistanceSpeed * Time.deltaTime);
                curFogDensity = Mathf.Lerp(curFogDensity, applyMe.LowendFogDensity, applyMe.LowendFogDensitySpeed * Time.deltaTime);
                curFogColor = Color.Lerp(curFogColor, applyMe.LowendFogColor, applyMe.ColorSpeed * Time.deltaTime);
                curSkyboxColor = Color.Lerp(curSkyboxColor, applyMe.LowendSkyboxColor, applyMe.ColorSpeed * Time.deltaTime);
                yield return new WaitForEndOfFrame();
            }
        }
    }

    IEnumerator EndMistLowendCoroutine(float distanceSpeed, float densitySpeed, float colorSpeed)
    {
        if (isInMist)
        {
            isInMist = false;
            isOutOfMist = false;

            while (!isInMist && !isOutOfMist)
            {
                var curFloatTime = StartTime / 24f + (1 - timeLeft / DayLength);
                var curFloatTimeInteger = (int)curFloatTime;
                curFloatTime -= curFloatTimeInteger;
                if (curFloatTime < 0) curFloatTime += 1;

                var trgHeight = LowendFogDistanceMult.Evaluate(curFloatTime);
                var trgDensity = LowendFogDensity.Evaluate(curFloatTime);
                var trgFogColor = LowendFogColor.Evaluate(curFloatTime);
                var trgSkyboxColor = LowendSkyboxGradient.Evaluate(curFloatTime);

                curFogHeight = Mathf.Lerp(curFogHeight, trgHeight, distanceSpeed * Time.deltaTime);
                curFogDensity = Mathf.Lerp(curFogDensity, trgDensity, densitySpeed * Time.deltaTime);
                curFogColor = Color.Lerp(curFogColor, trgFogColor, colorSpeed * Time.deltaTime);
                curSkyboxColor = Color.Lerp(curSkyboxColor, trgSkyboxColor, colorSpeed * Time.deltaTime);

                isOutOfMist = Mathf.Abs(curFogHeight - trgHeight) +
                    Mathf.Abs(curFogDensity - trgDensity) < 0.05f;
                yield return new WaitForFixedUpdate();
            }
        }
    }

    bool isInMist = false;
    bool isOutOfMist = true;
    public void StartMist(MistEvent applyMe)
    {
        if (UsingLowendDevice)
        {
            StartCoroutine(StartMistLowendCoroutine(applyMe));
        }
        else
        {
            StartCoroutine(StartMistHighendCoroutine(applyMe));
        }
    }

    public void EndMist(float heightSpeed, float falloffSpeed, float densitySpeed, float colorSpeed, float lowendDistanceSpeed, float lowendDensitySpeed)
    {
        if (UsingLowendDevice)
        {
            StartCoroutine(EndMistLowendCoroutine(lowendDistanceSpeed, lowendDensitySpeed, colorSpeed));
        }
        else
        {
            StartCoroutine(EndMistHighendCoroutine(heightSpeed, falloffSpeed, densitySpeed, colorSpeed));
        }
    }
    #endregion

    #endregion

    public void OnDestroy()
    {
        RenderSettings.skybox.SetColor(shaderPropIDTint, defaultSkyboxTint);
        RenderSettings.skybox.SetColor(shaderPropIDFog, defaultSkyboxFog);
        Shader.SetGlobalVector("g_Fog_FogAtCam_Falloff", new Vector4(0,0,0,0));

        _S = null;
    }

    private static byte version;
    private static float SavedMinutes = 0f;
    public static void Save(System.IO.BinaryWriter writer)
    {
        writer.Write(version);
        if(S!=null)
        {
            writer.Write(S.curMinutes);
        }
        else
        {
            writer.Write(SavedMinutes);
        }
    }

    public static void Load(System.IO.BinaryReader reader)
    {
        byte ver = reader.ReadByte();
        if(S!=null)
        {
            S.initializeStartTime();
            S.SetCurrentTime(reader.ReadSingle());
        }
        else
        {
            SavedMinutes = reader.ReadSingle();
        }
    }

    public static float GHoursToRSeconds(float hours)
    {
        var dl = S != null ? S.DayLength : 600.0f;
        return hours * dl / 24;
    }

    public static float RSecondsToGHours(float time)
    {
        var dl = S != null ? S.DayLength : 600.0f;
        return time / dl * 24;
    }

    public static string GHoursToString(float hours)
    {
        var inseconds = GHoursToRSeconds(hours);
        return RSecondsToString(inseconds);
    }

    public static string RSecondsToString(float time)
    {
        if(time<0) time = 0;
        var dl = S != null ? S.DayLength : 600.0f;
        float timeInGame = time / dl * 24;
        int curHours = Mathf.FloorToInt(timeInGame);
        float minutes = (timeInGame - curHours) * 60;
        return curHours.ToString("00") + ":" + Mathf.FloorToInt(minutes).ToString("00");
    }
}
