using UnityEngine;
using System;


namespace AIHelpers
{
	[Serializable]
	public class AINightmareProperties
	{
		public GameObject Eyes; // Should be disabled after the kill player
		public SelfDestroyer DisappearParticles;
		public SelfDestroyer AppearParticles;
		
		/// <summary>
		/// This value and the next are squared distances. 20 * 20 means 20 meters.
		/// </summary>
		public float CampFearSqrRange = 20.0f * 20.0f; // Distance to the campfire, when Nightmare will run away
		public float TorchSqrFearRange = 20.0f * 20.0f; // Distance to the player's torch, when Nightmare will run away
		
		public float TeleportMinCooldown = 7.0f;
		public float TeleportMaxCooldown = 20.0f;
		
		public float InvisibleTime = 2.0f;
		
		public float PlayerAttackDist = 3.0f; // In meters
		public float AttackTime = 0.2f;
		
		public float BlinkMinPeriod = 0.5f; // Period of blinking when player is close
		public float BlinkMaxPeriod = 2.0f; // Maximum period of blinking when player is far
		
		public float BlinkTime = 0.2f;
		
		public float DeathChance = 30.0f; // For each player that had killed Nightmare
		public float DeathDisappearMinTime = 30.0f;
		public float DeathDisappearMaxTime = 30.0f;

		/// <summary>
		/// The curve passes through 0 at 0, 50 at 1 and 100 at 10.
		/// </summary>
		public AnimationCurve AttackProbabilityCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 50), new Keyframe(10, 100));
	}
}
