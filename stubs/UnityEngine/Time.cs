// Stands in for the Unity engine: Time, the simulated clock that the frame loop advances.
namespace UnityEngine
{
	public static class Time
	{
		// Kept in double so that long runs stay exact; the frame loop (Hosting.Engine) advances them.
		internal static double s_Time, s_FixedTime, s_Unscaled;
		internal static float s_DeltaTime, s_UnscaledDeltaTime;
		internal static bool s_InFixedStep;
		static float s_TimeScale = 1f;

		public static float time => (float)(s_InFixedStep ? s_FixedTime : s_Time);
		public static float deltaTime => s_InFixedStep ? fixedDeltaTime : s_DeltaTime;
		public static float unscaledDeltaTime => s_UnscaledDeltaTime;
		public static float realtimeSinceStartup => (float)s_Unscaled;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; internal set; }

		public static float timeScale
		{
			get => s_TimeScale;
			set => s_TimeScale = value < 0f ? 0f : value;
		}
	}
}
