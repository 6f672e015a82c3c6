/*
 * Holds debuff settings as curves over one float position and turns them into a flat
 * AllDebuffParameters snapshot. ToParameters evaluates the curves at the given place, copies
 * scalar settings unchanged, and reads the effect properties. Those properties load particle
 * systems and an audio source from Resources on first access and cache them. Unity persistence
 * goes through ISerializationCallbackReceiver. Before Unity serializes,
 * BaseDebuff.SaveCurvyDebuffToFile writes the state into the hidden SerializationArr byte array.
 * After Unity deserializes, BaseDebuff.LoadCurvyDebuffFromFile reads that array back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Runtime;



namespace Debuffs
{
	[Serializable]
	public class AllDebuffCurvyParameters : ISerializationCallbackReceiver
	{
		public DebuffType Type;
		public float Duration = 2;
		public float Tick = 1;
		public int MyDebuffID;
		public Color PainColor;
		public float Delay;
		/// <summary>
		/// Each curve maps the place argument of ToParameters to a value. This one gives 1 at place
		/// 0 and 0.5 at place 1, easing between them instead of moving in a straight line.
		/// </summary>
		public AnimationCurve Probability = AnimationCurve.EaseInOut(0,1,1,0.5f);
		/// <summary>
		/// Linear curves interpolate straight between their two keys. At place 0.5, MinDamage gives
		/// 0.5 and MaxDamage gives 1.5.
		/// </summary>
		public AnimationCurve MinDamage = AnimationCurve.Linear(0, 1, 1, 0);
		public AnimationCurve MaxDamage = AnimationCurve.Linear(0, 3, 1, 0); 
		public AnimationCurve DamageLimit = AnimationCurve.Linear(0, 0, 1, 0);
		public AnimationCurve MinHP = AnimationCurve.Linear(0, -1, 1, -1);
		/// <summary>
		/// At place 0.5 this yields 40, halfway from 70 down to 10.
		/// </summary>
		public AnimationCurve HealAmount = AnimationCurve.Linear(0, 70, 1, 10);
		public AnimationCurve SatiationAmount = AnimationCurve.Linear(0, 30, 1, 5);
		public AnimationCurve MoraleAmount = AnimationCurve.Linear(0, 30, 1, 5);
		public AnimationCurve RadiationPerTick = AnimationCurve.Linear(0, 0, 0, 0);
		public AnimationCurve SlowMultiplicator = AnimationCurve.Linear(0, 0.1f, 1, 0.8f);
		public AnimationCurve StrMultiplicator = AnimationCurve.Linear(0, 0.1f, 1, 0.8f);
		public AnimationCurve VitMultiplicator = AnimationCurve.Linear(0, 0.1f, 1, 0.8f);
		public AnimationCurve InvMultiplicator = AnimationCurve.Linear(0, 0.1f, 1, 0.8f);
		public AnimationCurve EndMultiplicator = AnimationCurve.Linear(0, 0.1f, 1, 0.8f);
		public AnimationCurve FogMultiplicator = AnimationCurve.Linear(0, 0.1f, 1, 0.8f);
		public AnimationCurve AccMultiplicator = AnimationCurve.Linear(0, 0.1f, 1, 0.8f);
		public AnimationCurve RecMultiplicator = AnimationCurve.Linear(0, 0.1f, 1, 0.8f);
		public AnimationCurve SilMultiplicator = AnimationCurve.Linear(0, 0.1f, 1, 0.8f);
		public AnimationCurve MeleeMultiplicator = AnimationCurve.Linear(0, 0.1f, 1, 0.8f);
		public AnimationCurve WeaponDurabMultiplicator = AnimationCurve.Linear(0, 0.1f, 1, 0.8f);
		public AnimationCurve ArmorDurabMultiplicator = AnimationCurve.Linear(0, 0.1f, 1, 0.8f);
		public AnimationCurve CraftSpeedMultiplicator = AnimationCurve.Linear(0, 0.1f, 1, 0.8f);
		public AnimationCurve RadiationMultiplicator = AnimationCurve.Linear(0, 0.1f, 1, 0.8f);
		public DamageType DamageType;
		
		public AnimationCurve OverweightAmount = AnimationCurve.Linear(0, 0.1f, 1, 0.8f);
		
		public AnimationCurve BlackoutPower = AnimationCurve.Linear(0, 1f, 1f, 0.5f);
		
		public AnimationCurve BleedAmount = AnimationCurve.Linear(0, 90f, 1, 0f);

		public AnimationCurve PushTime = AnimationCurve.Linear(0, 0.3f, 1, 0.3f);
		/// <summary>
		/// ToParameters passes this curve on as it is, while it evaluates PushTime above at place.
		/// </summary>
		public AnimationCurve PushForceCurve = AnimationCurve.Linear(0, 7f, 1, 5f);

		public bool IsBuff;
		
		
		public bool UseRelDirection =true;
		public AnimationCurve RelDirectionMul = AnimationCurve.Linear(0f, 1f, 1f, 1f);

		public bool UseTangent =true;
		public AnimationCurve TangentMul =AnimationCurve.Linear(0f, 1f, 1f, 1f);

		public Vector3 AddDirectionVector = Vector3.zero;

		public float EmitLength = 1;
		public float Radius = 10;

		/// <summary>
		/// ToParameters does not copy this list, so the result's cancelType keeps its own empty
		/// default.
		/// </summary>
		public List<int> CancelType = new List<int>();

		public CurvyHeardSoundData  SoundData = new CurvyHeardSoundData();
		public string PlayerDamageEffectPath = string.Empty;
		public string NPCDamageEffectPath = string.Empty;
		/// <summary>
		/// The ScrewNutEffect getter loads one particle system per entry here and stores it under
		/// the same int key.
		/// </summary>
		public Dictionary<int, string> ScrewNutEffectPath = new Dictionary<int, string>();
		public string PlayerDamageAudioEffectPath = string.Empty;

		private ParticleSystem _PlayerDamageEffect;
		/// <summary>
		/// On a read while the cache is null and the path is non-null, this getter loads the asset
		/// through Resources.Load and caches it. If nothing loads, the cache stays null and the
		/// next read tries again. Once an asset is loaded, later changes to the path are ignored
		/// until the setter puts null back.
		/// </summary>
		public ParticleSystem PlayerDamageEffect
		{
			set
			{
				this._PlayerDamageEffect = value;
			}
			get
			{
				
				if (_PlayerDamageEffect==null)
				{
					if (PlayerDamageEffectPath!=null)
					{
						this._PlayerDamageEffect =  Resources.Load<ParticleSystem>(PlayerDamageEffectPath);
					}
					else
						return null;
				}
				return _PlayerDamageEffect;
			}
		}
		
		private ParticleSystem _NPCDamageEffect;
		/// <summary>
		/// Follows the same lazy load and cache rule as PlayerDamageEffect, using
		/// NPCDamageEffectPath.
		/// </summary>
		public ParticleSystem NPCDamageEffect
		{
			set
			{
				this._NPCDamageEffect = value;
			}
			get
			{
				if (_NPCDamageEffect==null)
				{	
					if (NPCDamageEffectPath!=null)
					{
						this._NPCDamageEffect =  Resources.Load<ParticleSystem>(NPCDamageEffectPath);
					}
					else
						return null;
				}
				return _NPCDamageEffect;
			}
		}
		
		private Dictionary<int, ParticleSystem> _ScrewNutEffect;
		/// <summary>
		/// Builds the whole dictionary on the first read, with one Resources.Load per path entry.
		/// An entry whose asset did not load is stored with a null value. The dictionary is not
		/// rebuilt afterwards, so paths added later are not picked up unless the setter puts null
		/// back. Add cannot hit a duplicate key, because the keys come from a dictionary.
		/// </summary>
		public Dictionary<int,ParticleSystem> ScrewNutEffect
		{

			set
			{
				this._ScrewNutEffect = value;
			}
			get
			{
				if (_ScrewNutEffect==null)
				{	

					if (ScrewNutEffectPath!=null)
					{	
						_ScrewNutEffect =new Dictionary<int,ParticleSystem>();
						foreach (KeyValuePair<int,string> kvp in ScrewNutEffectPath)
						{

							ParticleSystem NutEffect = Resources.Load<ParticleSystem>(kvp.Value);
							_ScrewNutEffect.Add(kvp.Key,NutEffect);
						}
					}
					else
						return null;
				}
				return _ScrewNutEffect;
			}
		}
		 
		private AudioSource _PlayerDamageAudioEffect;
		/// <summary>
		/// Uses the same lazy load as the particle effects. When the path is null, it returns the
		/// cached field, which is then still null.
		/// </summary>
		public AudioSource PlayerDamageAudioEffect
		{
			set
			{
				this._PlayerDamageAudioEffect = value;
			}
			get
			{
				if (_PlayerDamageAudioEffect==null)
				{	
					if (PlayerDamageAudioEffectPath!=null)
					{
						this._PlayerDamageAudioEffect =  Resources.Load<AudioSource>(PlayerDamageAudioEffectPath);
					}
					
				}
				return _PlayerDamageAudioEffect;
			}
		}

		/// <summary>
		/// Unity's serializer skips this list. ToParameters hands the same list reference to the
		/// result.
		/// </summary>
		[NonSerialized]
		public List<AllDebuffCurvyParameters> AoeParams ;

		/// <summary>
		/// Builds a snapshot at one point on the curves. Curve fields are evaluated at place,
		/// except PushForceCurve, and scalar and reference fields are copied unchanged. Reading the
		/// effect properties here triggers their lazy Resources loads. EndMultiplicator fills
		/// StamMultiplicator. ScrewNutEffectPath, AoeParams and the cached effect dictionary are
		/// shared by reference, so changing their contents through the result changes them here
		/// too.
		/// </summary>
		public AllDebuffParameters ToParameters(float place)
		{
			AllDebuffParameters result = new AllDebuffParameters()
			{
				type = Type,	
				MyDebuffID = MyDebuffID,
				painColor = PainColor,
				Duration = Duration, 
				Delay = Delay,
				Tick = Tick, 
				Probability = Probability.Evaluate(place), 
				MinDamage = MinDamage.Evaluate(place),
				MaxDamage = MaxDamage.Evaluate(place), 
				DamageLimit = DamageLimit.Evaluate(place), 
				MinHP = MinHP.Evaluate(place), 
				HealAmount = HealAmount.Evaluate(place), 
				SatiationAmount = SatiationAmount.Evaluate(place), 
				MoraleAmount = MoraleAmount.Evaluate(place), 
				RadiationPerTick = RadiationPerTick.Evaluate(place), 
				SlowMultiplicator = SlowMultiplicator.Evaluate(place), 
				StrMultiplicator = StrMultiplicator.Evaluate(place), 
				VitMultiplicator = VitMultiplicator.Evaluate(place), 
				InvMultiplicator = InvMultiplicator.Evaluate(place), 
				StamMultiplicator = EndMultiplicator.Evaluate(place),
				FogMultiplicator = FogMultiplicator.Evaluate(place), 
				RecMultiplicator = RecMultiplicator.Evaluate(place), 
				AccMultiplicator = AccMultiplicator.Evaluate(place), 
				SilMultiplicator = SilMultiplicator.Evaluate(place), 
				MeleeMultiplicator = MeleeMultiplicator.Evaluate(place), 
				WeaponDurabMultiplicator = WeaponDurabMultiplicator.Evaluate(place), 
				ArmorDurabMultiplicator = ArmorDurabMultiplicator.Evaluate(place), 
				CraftSpeedMultiplicator = CraftSpeedMultiplicator.Evaluate(place), 
				RadiationMultiplicator = RadiationMultiplicator.Evaluate(place), 
				damageType = DamageType, 
				OverweightAmount = OverweightAmount.Evaluate(place),						 	
				BleedAmount = BleedAmount.Evaluate(place), 
				PlayerDamageEffectPath = PlayerDamageEffectPath, 
				NPCDamageEffectPath = NPCDamageEffectPath, 
				ScrewNutEffectPath = ScrewNutEffectPath, 
				PlayerDamageAudioEffectPath = PlayerDamageAudioEffectPath, 
				
				
				PlayerDamageEffect = this.PlayerDamageEffect, 
				ScrewNutEffect = this.ScrewNutEffect, 
				NPCDamageEffect = this.NPCDamageEffect, 
				PlayerDamageAudioEffect = this.PlayerDamageAudioEffect,
				AoeParams = this.AoeParams,
				PushForceCurve = this.PushForceCurve,
				PushTime = PushTime.Evaluate(place),
				UseRelDirection=UseRelDirection,
				RelDirectionMul = RelDirectionMul.Evaluate(place),
				UseTangent=UseTangent,
				TangentMul = TangentMul.Evaluate(place),
				AddDirectionVector = AddDirectionVector,
				Radius = Radius,
				SoundData = SoundData.Evaluate(place),
				BlackoutPower = BlackoutPower.Evaluate(place),
			};
			return result;
		}

		/// <summary>
		/// Carries this object's state through Unity serialization. It is hidden from the Inspector
		/// and rewritten on every OnBeforeSerialize.
		/// </summary>
		[SerializeField,HideInInspector]
		protected byte[] SerializationArr;

		[NonSerialized]
		public bool unFoldScrews ;

		[NonSerialized]
		public List<ParticleSystem> pssList ;
		[NonSerialized]
		public List<int> idsList;
		[NonSerialized]
		public List<string> strsList;
		
		public void Serialize(BinaryWriter writer)
		{
			BaseDebuff.SaveCurvyDebuffToFile(this, writer);
		}
		
		public void DeSerialize(BinaryReader reader)
		{
			BaseDebuff.LoadCurvyDebuffFromFile(reader, this);
		}
		
		/// <summary>
		/// Field initializers run first in the new instance, then the reader fills it through the
		/// same BaseDebuff loader that OnAfterDeserialize uses.
		/// </summary>
		public static AllDebuffCurvyParameters DeSerializeSt(BinaryReader reader)
		{
			AllDebuffCurvyParameters result = new AllDebuffCurvyParameters();
			result.DeSerialize(reader);
			return result;
		}
		
		#region ISerializationCallbackReceiver implementation
		
		/// <summary>
		/// Called whenever unity serializes this object. Writes the parameters to #SerializationArr.
		/// You should never call this method.
		/// </summary>
		public void OnBeforeSerialize()
		{
			// Closing the writer also closes the wrapped stream, so the buffer must be taken
			// before Close.
			var ms = new MemoryStream();
			var writer = new BinaryWriter(ms);
			
			Serialize(writer);
			
			SerializationArr = ms.GetBuffer();
			writer.Close();
		}
		
		/// <summary>
		/// Called whenever unity deserializes this object.
		/// You should never call this method.
		/// </summary>
		public void OnAfterDeserialize()
		{
			
			// Skipped when no bytes were stored, so the fields keep what Unity and the
			// initializers set.
			if (SerializationArr != null)
			{
				var ms = new MemoryStream(SerializationArr);
				var reader = new BinaryReader(ms);
				
				DeSerialize(reader);
				reader.Close();
			}
			
		}
		
		#endregion
		
	}
}
