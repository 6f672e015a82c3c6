/*
 * Carries one evaluated set of debuff values as plain fields, as filled by
 * AllDebuffCurvyParameters.ToParameters for a single place on its curves. ToParameters does not
 * set isBuff, Damage, CurRadiation, cancelType, DrunkMultiplicator or EmitLength, so those keep
 * the initializer values below.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Debuffs
{
	[Serializable]
	public class AllDebuffParameters
	{
		public DebuffType type;
		public int MyDebuffID;
		public bool isBuff;
		public Color painColor;
		public float Duration;
		public float Delay;
		/// <summary>
		/// ToParameters assigns Probability and Tick, so these defaults only hold for instances
		/// built another way.
		/// </summary>
		public float Probability = 1;		
		public float Tick = 1;		
		public float MinDamage = 1;		
		public float MaxDamage = 1;		
		public float Damage;		
		public float DamageLimit;		
		public float MinHP = -1;		
		public float HealAmount;		
		public float RadiationPerTick;		
		public float CurRadiation;		
		public float BleedAmount;		
		public float OverweightAmount;		
		public float SlowMultiplicator = 1;
		public List<int> cancelType = new List<int>();
		public float SatiationAmount = 10;		
		public float MoraleAmount = 10;		
		public float StrMultiplicator = 1;	
		public float VitMultiplicator = 1;		
		public float InvMultiplicator = 1;		
		public float StamMultiplicator = 1;		
		public float AccMultiplicator = 1;		
		public float RecMultiplicator = 1;
		public float DrunkMultiplicator = 1;
		public float FogMultiplicator = 1;
		public float SilMultiplicator = 1;
		
		public float MeleeMultiplicator = 1;
		public float WeaponDurabMultiplicator = 1;
		public float ArmorDurabMultiplicator = 1;
		public float CraftSpeedMultiplicator = 1;
		public float RadiationMultiplicator = 1;
		public float EmitLength = 1;
		public float Radius = 10;
		
		
		/// <summary>
		/// ToParameters copies this curve by reference from AllDebuffCurvyParameters, while
		/// PushTime next to it arrives already evaluated.
		/// </summary>
		public AnimationCurve PushForceCurve = AnimationCurve.Linear (0, 7f, 1, 5f);
		public float PushTime =0.3f; 
		public bool UseRelDirection =true;
		public float RelDirectionMul = 1f;

		public bool UseTangent =true;
		public float TangentMul = 1f;

		public Vector3 AddDirectionVector = Vector3.zero;

		public DamageType damageType;
		public HeardSoundData SoundData = new HeardSoundData();

		public string PlayerDamageEffectPath = string.Empty;
		public string NPCDamageEffectPath = string.Empty;
		/// <summary>
		/// ToParameters replaces this new dictionary, and the ScrewNutEffect one below, with the
		/// source object's own dictionaries.
		/// </summary>
		public Dictionary<int, string> ScrewNutEffectPath = new Dictionary<int, string>();
		public string PlayerDamageAudioEffectPath = string.Empty;

		public ParticleSystem PlayerDamageEffect;
		public Dictionary<int, ParticleSystem> ScrewNutEffect = new Dictionary<int, ParticleSystem>();
		public ParticleSystem NPCDamageEffect;
		public AudioSource PlayerDamageAudioEffect;
		
		public float BlackoutPower = 1f;
		
		/// <summary>
		/// When built by ToParameters, this is the same list object as the source's AoeParams.
		/// </summary>
		public List<AllDebuffCurvyParameters> AoeParams;
	}
}
