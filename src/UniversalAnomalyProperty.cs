/*
 * Holds one configurable anomaly property and converts it to and from a compact binary stream.
 * Type is a set of bit flags. Save writes a fixed header (version byte, Type, Label, PropertyID,
 * popup flags, artifact list) and then one section for each set flag, in a fixed order, each
 * written by a protected SaveX helper. Load reads the same header, takes Type from the stream, and
 * calls the matching LoadX helpers in the same order, so the byte layout holds only while Save and
 * Load walk identical sequences. Inside a section, optional values follow a bool switch and are
 * present only when that switch is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;

using Debuffs;



namespace Anomalies {
	/// <summary>
	/// Unity serializes the public fields for editor use, while Save and Load define a separate
	/// binary format that covers only part of them.
	/// </summary>
	[Serializable]
	public class UniversalAnomalyProperty : ISerializable {
		/// <summary>
		/// Bit flags tested as (Type &amp; FLAG) == FLAG; each flag that is set adds its section to
		/// the binary stream, and Load uses the value read from the stream to decide which sections
		/// follow.
		/// </summary>
		[SerializeField, HideInInspector]
		public AnomalyPropertyType Type;				//Type of activatable property
		[HideInInspector, SerializeField]
		public string Label = "New Property";						//Label of property in editor
		[HideInInspector, SerializeField]
		public int PropertyID;							//Unique ID of property
		[HideInInspector, SerializeField]
		public bool PopupOnScrewNut;					//Should we popup screw nut
		[HideInInspector, SerializeField]
		public bool PopupOnEntrance;					//Should we popup window to tell about anomaly on entrance
		/// <summary>
		/// Written in the header as a count followed by one int per entry; Load appends to this
		/// list.
		/// </summary>
		[HideInInspector, SerializeField]
		public List<int> ArtifactsReaction = new List<int>();
														//Shows for what equipable artifact this anomaly will not cause any damage
														//or extremely decrease their damage
		[HideInInspector, SerializeField]
		public List<int> StartPoints = new List<int>();	//Point in Effects list when effect starts to work
		/// <summary>
		/// Serialized under the EFFECTS flag through BaseDebuff, one entry at a time after an int
		/// count.
		/// </summary>
		[HideInInspector, SerializeField]
		public List<AllDebuffCurvyParameters> Effects = new List<AllDebuffCurvyParameters>();
														//List of effect
		[HideInInspector, SerializeField]
		public List<AnomalyVisualData> Visuals = new List<AnomalyVisualData>();	//List of visuals
		/// <summary>
		/// Saved under GROWCURVE together with GrowCurveWrap and GrowCurveTimeMod, in that order.
		/// </summary>
		[SerializeField, HideInInspector]
		public AnimationCurve GrowCurve = AnimationCurve.Linear(0, 0, 1, 1);	//Curve of undeveloped rose
		[HideInInspector, SerializeField]
		public float GrowCurveTimeMod = 1;	//Interval in seconds between max anomaly growing
		/// <summary>
		/// Written as a single byte, so its numeric value must fit in 0 to 255.
		/// </summary>
		[SerializeField, HideInInspector]
		public WrapMode GrowCurveWrap = WrapMode.Loop;
		[SerializeField, HideInInspector]
		public AnimationCurve ScaleModCurve = AnimationCurve.Linear(0, 1, 1, 2);
		[HideInInspector, SerializeField]
		public AnimationCurve DamageModCurve = AnimationCurve.Linear(0, 1, 1, 2);
		[HideInInspector, SerializeField]
		public float RandomMoveMinSpeed = 0.2f;
		[HideInInspector, SerializeField]
		public float RandomMoveMaxSpeed = 1f;
		[HideInInspector, SerializeField]
		public float minimumTurnRadius = 0.5f;
		[SerializeField, HideInInspector]
		public bool IsAgressive;
		[SerializeField, HideInInspector]
		public float AgressionDistance = 10;
		[SerializeField, HideInInspector]
		public float MaxAgressiveRotationRadius = 1;
		/// <summary>
		/// Has no initializer and may be null; it is written only when IsAgressive is true, and
		/// LoadMovement turns a zero count back into null.
		/// </summary>
		[SerializeField, HideInInspector]
		public List<int> NotAffectedMonsters;
		[SerializeField, HideInInspector]
		public bool IsCooldown;
		[SerializeField, HideInInspector]
		public float CooldownTime = 5;
		[SerializeField, HideInInspector]
		public float CooldownDmgEffectDiff = 1;
		[SerializeField, HideInInspector]
		public bool BonusOnCooldown;
		[HideInInspector, SerializeField]
		public bool BonusOnKill;
		[SerializeField, HideInInspector]
		public List<BonusDescription> BonusesList = new List<BonusDescription>();
		[SerializeField, HideInInspector]
		public AnimationCurve BonusesPosition = AnimationCurve.Linear(0, 0, 1, 0);
		[SerializeField, HideInInspector]
		public int BonusesAmount = 1;
		[SerializeField, HideInInspector]
		public List<PrefabDescription> PrefabsList = new List<PrefabDescription>();
		[SerializeField, HideInInspector]
		public AnimationCurve PrefabsPosition = AnimationCurve.Linear(0, 0, 1, 0);
		[SerializeField, HideInInspector]
		public int PrefabsAmount = 1;
		[SerializeField, HideInInspector]
		public bool IsSound;
		[SerializeField, HideInInspector]
		public float SoundAgressionMod = 1;
		[SerializeField, HideInInspector]
		public bool reactOnShots;
		[SerializeField, HideInInspector]
		public float ShotAgressionMod = 1;
		[SerializeField, HideInInspector]
		public bool Entrance;
		[SerializeField, HideInInspector]
		public bool ApplyOnEnter = false;
		[SerializeField, HideInInspector]
		public bool Refresh;
		[SerializeField, HideInInspector]
		public float DebuffsRefreshPeriod = 1;
		[SerializeField, HideInInspector]
		public bool EffectsEndInAnomaly; //True if player should stay in anomaly after he's end did except effects
		[SerializeField, HideInInspector]
		public bool UseBuffDebuffLimit;	// Use list ApplyWith
		/// <summary>
		/// Paired by index with WithBuffs: entry i of both lists forms one record in the conditions
		/// section.
		/// </summary>
		[SerializeField, HideInInspector]
		public List<DebuffType> ApplyWith = new List<DebuffType>();
		/// <summary>
		/// Save reads WithBuffs[i] for each index of ApplyWith, so this list needs at least as many
		/// entries as ApplyWith.
		/// </summary>
		[SerializeField, HideInInspector]
		public List<bool> WithBuffs = new List<bool>();
		[SerializeField, HideInInspector]
		public bool UseAgression;
		[SerializeField, HideInInspector]
		public float MaxAgression = 20;
		[SerializeField, HideInInspector]
		public float MinGrowth = 0.2f;
		[SerializeField, HideInInspector]
		public float AgressionLoss = 1;
		[SerializeField, HideInInspector]
		public bool UseSpontaniousExplosion;
		[SerializeField, HideInInspector]
		public float SpontaniousExplosionGrowth = 0.8f;
		[SerializeField, HideInInspector]
		public bool reactOnNut;
		/// <summary>
		/// Written only when reactOnNut is true, as a count and then key/value pairs; on load,
		/// Dictionary.Add throws if the stream repeats a key.
		/// </summary>
		[SerializeField, HideInInspector]
		public Dictionary<int,bool> CooldownOnScrewNut = new Dictionary<int,bool>();
		[SerializeField, HideInInspector]
		public float AgressionWeight = 1;
		[SerializeField, HideInInspector]
		public bool AgressionOnInside;
		[SerializeField, HideInInspector]
		public float AgressionPerSecondWhileInside = 5;
		[SerializeField, HideInInspector]
		public bool IsCraftSystem;										//True if current anomaly is craft
		[SerializeField, HideInInspector]
		public List<AnomalyCraftCircle> CraftCircles = new List<AnomalyCraftCircle>();	//List of craft circles
		[SerializeField, HideInInspector]
		public bool DisableAfterCraft;									//Anomaly triggered after crafting
		[SerializeField, HideInInspector]
		public float AlreadyCraftedProbability = 10f;					//Probability that current anomaly will be seleceted to redige
		[SerializeField, HideInInspector]
		public bool CooldownAfterCraft;									//Anomaly triggered after crafting
		[SerializeField, HideInInspector]
		public bool HasShadow;
		[SerializeField, HideInInspector]
		public Color FillColor = new Color(0, 0, 0, 1);
		[SerializeField, HideInInspector]
		public float FillDensity;
		/// <summary>
		/// Not part of the binary format; only TheColliderPath is saved and loaded.
		/// </summary>
		[HideInInspector, SerializeField]
		public Collider TheCollider;
		/// <summary>
		/// BinaryWriter.Write(string) throws on null, so this must be non-null whenever the
		/// COLLIDER flag is set.
		/// </summary>
		[SerializeField, HideInInspector]
		public string TheColliderPath;
		[SerializeField, HideInInspector]
		public bool ILift;	//True if effects lift player
		[HideInInspector, SerializeField]
		public int SubgraphNum;

		/// <summary>
		/// Receives the leading version byte in Load; reading it keeps the reader aligned with the
		/// Type field that follows.
		/// </summary>
		private byte CurVersion;

		/// <summary>
		/// Leaves every field at its initializer value. Load overwrites only fields in sections
		/// present in the stream, so on a fresh instance CooldownTime stays 5 when the stream has
		/// IsCooldown false.
		/// </summary>
		public UniversalAnomalyProperty(){

		}

		#region Save/Load Group

		#region Curvy Effect

		#region Grab Object

		#endregion

		#region Howling
		/// <summary>
		/// Writes the curve through UsefulServer, then the wrap mode as one byte, then the float
		/// time modifier; LoadGrowCurve reads them back in the same order.
		/// </summary>
		protected void SaveGrowCurve(BinaryWriter writer){
			UsefulServer.SerializeCurve(writer, GrowCurve);
			writer.Write((byte)GrowCurveWrap);
			writer.Write(GrowCurveTimeMod);
		}

		protected void LoadGrowCurve(BinaryReader reader){
			GrowCurve = UsefulServer.DeSerializeCurve(reader);
			GrowCurveWrap = (WrapMode)reader.ReadByte();
			GrowCurveTimeMod = reader.ReadSingle();
		}

		/// <summary>
		/// Each of these scale and damage sections is only the curve as encoded by UsefulServer,
		/// with no extra fields.
		/// </summary>
		protected void SaveScaleMod(BinaryWriter writer){
			UsefulServer.SerializeCurve(writer, ScaleModCurve);
		}

		protected void LoadScaleMod(BinaryReader reader){
			ScaleModCurve = UsefulServer.DeSerializeCurve(reader);
		}

		protected void SaveDamageMod(BinaryWriter writer){
			UsefulServer.SerializeCurve(writer, DamageModCurve);
		}

		protected void LoadDamageMod(BinaryReader reader){
			DamageModCurve = UsefulServer.DeSerializeCurve(reader);
		}
		#endregion

		#endregion

		#region Dash Effect

		#region Grab Object

		#endregion

		#region Howling

		#endregion

		#region Scared
		/// <summary>
		/// Writes three floats (12 bytes) and the IsAgressive bool; only when it is true do the
		/// aggression distance, rotation radius and monster list follow. Example: not aggressive
		/// gives 13 bytes; aggressive with two excluded monsters gives 13 + 8 + 4 + 8 = 33 bytes.
		/// </summary>
		protected void SaveMovement(BinaryWriter writer){
			writer.Write(RandomMoveMinSpeed);
			writer.Write(RandomMoveMaxSpeed);
			writer.Write(minimumTurnRadius);

			writer.Write(IsAgressive);
			if(IsAgressive){
				writer.Write(AgressionDistance);
				writer.Write(MaxAgressiveRotationRadius);
				// A null list is written as count 0, which LoadMovement reads back as null.
				int count = (NotAffectedMonsters == null? 0: NotAffectedMonsters.Count);
				writer.Write(count);
				for(int i = 0; i < count; i++){
					writer.Write(NotAffectedMonsters[i]);
				}
			}
		}

		/// <summary>
		/// When the stream has IsAgressive false, AgressionDistance, MaxAgressiveRotationRadius and
		/// NotAffectedMonsters keep their current values.
		/// </summary>
		protected void LoadMovement(BinaryReader reader){
			RandomMoveMinSpeed = reader.ReadSingle();
			RandomMoveMaxSpeed = reader.ReadSingle();
			minimumTurnRadius = reader.ReadSingle();

			IsAgressive = reader.ReadBoolean();
			if(IsAgressive){
				AgressionDistance = reader.ReadSingle();
				MaxAgressiveRotationRadius = reader.ReadSingle();
				int count = reader.ReadInt32();
				// Zero entries produce null rather than an empty list, matching how SaveMovement
				// writes a null list as zero.
				if(count > 0){
					NotAffectedMonsters = new List<int>();
					for(int i = 0; i < count; i++){
						int elem = reader.ReadInt32();
						NotAffectedMonsters.Add(elem);
					}
				}
				else
					NotAffectedMonsters = null;
			}
		}
		#endregion

		#region Slowing
		/// <summary>
		/// Writes and reads nothing, so the NOISEEFFECT flag adds no bytes to the stream.
		/// </summary>
		protected void SaveNoiseEffect(BinaryWriter writer){
		}

		protected void LoadNoiseEffect(BinaryReader reader){
		}

		#endregion

		#endregion

		#region Contidions Effect
		/// <summary>
		/// AgressionWeight always comes first, followed by eleven bool switches, each trailed by
		/// its own values only when true. With every switch false the section is 4 + 11 = 15 bytes.
		/// LoadConditions reads the switches in this exact order, so inserting or moving a block
		/// changes the layout and data saved with the other order no longer reads correctly.
		/// </summary>
		protected void SaveConditions(BinaryWriter writer){
			writer.Write(AgressionWeight);
			
			writer.Write(IsCooldown);
			// CooldownTime, CooldownDmgEffectDiff and BonusOnCooldown are saved only in cooldown
			// mode.
			if(IsCooldown){
				writer.Write(CooldownTime);
				writer.Write(CooldownDmgEffectDiff);
				writer.Write(BonusOnCooldown);
			}

			writer.Write(UseAgression);
			if(UseAgression){
				writer.Write(MaxAgression);
				writer.Write(MinGrowth);
				writer.Write(AgressionLoss);
			}

			writer.Write(reactOnNut);
			if(reactOnNut){
				// Dictionary enumeration decides the order of the pairs; LoadConditions rebuilds
				// the map by key, so that order does not matter.
				int count = CooldownOnScrewNut.Count;
				writer.Write(count);
				foreach(var pair in CooldownOnScrewNut){
					writer.Write(pair.Key);
					writer.Write(pair.Value);
				}
			}

			writer.Write(IsSound);
			if(IsSound){
				writer.Write(SoundAgressionMod);
			}

			writer.Write(reactOnShots);
			if(reactOnShots){
				writer.Write(ShotAgressionMod);
			}

			writer.Write(AgressionOnInside);
			if(AgressionOnInside){
				writer.Write(AgressionPerSecondWhileInside);
			}

			writer.Write(UseSpontaniousExplosion);
			if(UseSpontaniousExplosion){
				writer.Write(SpontaniousExplosionGrowth);
			}

			writer.Write(Entrance);
			if(Entrance){
				writer.Write(ApplyOnEnter);
			}

			writer.Write(Refresh);
			if(Refresh){
				writer.Write(DebuffsRefreshPeriod);
				writer.Write(EffectsEndInAnomaly);
			}

			writer.Write(UseBuffDebuffLimit);
			if(UseBuffDebuffLimit){
				// The count comes from ApplyWith alone; WithBuffs is indexed with the same i.
				int count = ApplyWith.Count;
				writer.Write(count);
				for(int i = 0; i < count; i++){
					writer.Write((int)ApplyWith[i]);
					writer.Write(WithBuffs[i]);
				}
			}

			writer.Write(IsCraftSystem);
			if(IsCraftSystem){
				writer.Write(AlreadyCraftedProbability);
				// Each circle serializes itself, and the two craft bools come after all circles,
				// so where they sit depends on how many bytes the circles wrote.
				int count = CraftCircles.Count;
				writer.Write(count);
				for(int i = 0; i < count; i++){
					CraftCircles[i].Save(writer);
				}
				writer.Write(DisableAfterCraft);
				writer.Write(CooldownAfterCraft);
			}
		}

		/// <summary>
		/// Mirrors SaveConditions field for field. Values behind a false switch are not touched, so
		/// they keep whatever the instance already held.
		/// </summary>
		protected void LoadConditions(BinaryReader reader){
			AgressionWeight = reader.ReadSingle();

			IsCooldown = reader.ReadBoolean();
			if(IsCooldown){
				CooldownTime = reader.ReadSingle();
				CooldownDmgEffectDiff = reader.ReadSingle();
				BonusOnCooldown = reader.ReadBoolean();
			}
			
			UseAgression = reader.ReadBoolean();
			if(UseAgression){
				MaxAgression = reader.ReadSingle();
				MinGrowth = reader.ReadSingle();
				AgressionLoss = reader.ReadSingle();
			}

			reactOnNut = reader.ReadBoolean();
			if(reactOnNut){
				// Only this map is cleared before refilling; ApplyWith, WithBuffs and CraftCircles
				// below are appended to.
				CooldownOnScrewNut.Clear();
				int count = reader.ReadInt32();
				for(int i = 0; i < count; i++){
					int Key = reader.ReadInt32();
					bool Value = reader.ReadBoolean();
					CooldownOnScrewNut.Add(Key, Value);
				}
			}

			IsSound = reader.ReadBoolean();
			if(IsSound){
				SoundAgressionMod = reader.ReadSingle();
			}

			reactOnShots = reader.ReadBoolean();
			if(reactOnShots){
				ShotAgressionMod = reader.ReadSingle();
			}
			
			AgressionOnInside = reader.ReadBoolean();
			if(AgressionOnInside){
				AgressionPerSecondWhileInside = reader.ReadSingle();
			}

			UseSpontaniousExplosion = reader.ReadBoolean();
			if(UseSpontaniousExplosion){
				SpontaniousExplosionGrowth = reader.ReadSingle();
			}

			Entrance = reader.ReadBoolean();
			if(Entrance){
				ApplyOnEnter = reader.ReadBoolean();
			}

			Refresh = reader.ReadBoolean();
			if(Refresh){
				DebuffsRefreshPeriod = reader.ReadSingle();
				EffectsEndInAnomaly = reader.ReadBoolean();
			}

			UseBuffDebuffLimit = reader.ReadBoolean();
			if(UseBuffDebuffLimit){
				// Each record is an int cast back to DebuffType and a bool; both lists grow
				// together, so their indices stay paired.
				int count = reader.ReadInt32();
				for(int i = 0; i < count; i++){
					DebuffType elemDebuff = (DebuffType)reader.ReadInt32();
					bool elemWithBuff = reader.ReadBoolean();
					ApplyWith.Add(elemDebuff);
					WithBuffs.Add(elemWithBuff);
				}
			}

			IsCraftSystem = reader.ReadBoolean();
			if(IsCraftSystem){
				AlreadyCraftedProbability = reader.ReadSingle();
				int count = reader.ReadInt32();
				for(int i = 0; i < count; i++){
					// A new AnomalyCraftCircle is created for each entry and filled by its own
					// Load.
					AnomalyCraftCircle temp = new AnomalyCraftCircle();
					temp.Load(reader);
					CraftCircles.Add(temp);
				}
				DisableAfterCraft = reader.ReadBoolean();
				CooldownAfterCraft = reader.ReadBoolean();
			}
			
		}

		#endregion

		#region Bonus Effect
		/// <summary>
		/// BonusOnKill and BonusesAmount come before the list, and the position curve comes last,
		/// after every BonusDescription has written its bytes.
		/// </summary>
		protected void SaveBonuses(BinaryWriter writer){
			writer.Write(BonusOnKill);
			writer.Write(BonusesAmount);
			int count = BonusesList.Count;
			writer.Write(count);
			for(int i = 0; i < count; i++){
				BonusesList[i].Save(writer);
			}
			UsefulServer.SerializeCurve(writer, BonusesPosition);
		}

		/// <summary>
		/// Appends to BonusesList without clearing it, unlike LoadPrefabs, which clears PrefabsList
		/// first.
		/// </summary>
		protected void LoadBonuses(BinaryReader reader){
			BonusOnKill = reader.ReadBoolean();
			BonusesAmount = reader.ReadInt32();
			int count = reader.ReadInt32();
			for(int i = 0; i < count; i++){
				var temp =  new BonusDescription();
				temp.Load(reader);
				BonusesList.Add(temp);
			}
			BonusesPosition = UsefulServer.DeSerializeCurve(reader);
		}
		#endregion

		#region Prefab Effect
		protected void SavePrefabs(BinaryWriter writer){
			writer.Write(PrefabsAmount);
			int count = PrefabsList.Count;
			writer.Write(count);
			for(int i = 0; i < count; i++){
				PrefabsList[i].Save(writer);
			}
			UsefulServer.SerializeCurve(writer, PrefabsPosition);
		}

		protected void LoadPrefabs(BinaryReader reader){
			// Clearing first means loading replaces the prefab list instead of adding to it.
			PrefabsList.Clear();
			PrefabsAmount = reader.ReadInt32();
			int count = reader.ReadInt32();
			for(int i = 0; i < count; i++){
				var temp =  new PrefabDescription();
				temp.Load(reader);
				PrefabsList.Add(temp);
			}
			PrefabsPosition = UsefulServer.DeSerializeCurve(reader);
		}
		#endregion

		#region Collider
		/// <summary>
		/// Stored as a BinaryWriter length-prefixed string.
		/// </summary>
		protected void SaveCollider(BinaryWriter writer){
			writer.Write(TheColliderPath);
		}

		protected void LoadCollider(BinaryReader reader){
			TheColliderPath = reader.ReadString();
		}
		#endregion

		#region Subgraph
		/// <summary>
		/// Writes SubgraphNum, then a count, then one int per StartPoints entry; LoadSubgraph
		/// appends these entries to StartPoints.
		/// </summary>
		protected void SaveSubgraph(BinaryWriter writer){
			writer.Write(SubgraphNum);
			int count = StartPoints.Count;
			writer.Write(count);
			for(int i = 0; i < count; i++){
				writer.Write(StartPoints[i]);
			}
		}

		protected void LoadSubgraph(BinaryReader reader){
			SubgraphNum =  reader.ReadInt32();
			int count = reader.ReadInt32();
			for(int i = 0; i < count; i++){
				int temp =  reader.ReadInt32();
				StartPoints.Add(temp);
			}
		}
		#endregion

		#region Effects
		/// <summary>
		/// Each effect is written by BaseDebuff.SaveCurvyDebuffToFile after the count, and ILift
		/// follows the last effect, so LoadEffects must consume exactly the bytes each effect wrote
		/// before it reads ILift.
		/// </summary>
		protected void SaveEffects(BinaryWriter writer){
			int count = Effects.Count;
			writer.Write(count);
			for(int i = 0; i < count; i++){
				BaseDebuff.SaveCurvyDebuffToFile(Effects[i], writer);
			}
			writer.Write(ILift);
		}

		/// <summary>
		/// Creates a new AllDebuffCurvyParameters for each entry, fills it through BaseDebuff, and
		/// appends it to Effects.
		/// </summary>
		protected void LoadEffects(BinaryReader reader){
			int count = reader.ReadInt32();
			for(int i = 0; i < count; i++){
				var temp  =  new AllDebuffCurvyParameters();
				BaseDebuff.LoadCurvyDebuffFromFile(reader, temp);
				Effects.Add(temp);
			}
			ILift = reader.ReadBoolean();
		}
		#endregion


		#region Light Working

		#region Vizuals

		/// <summary>
		/// Writes the count, then each AnomalyVisualData writes itself; LoadVisuals appends newly
		/// loaded instances.
		/// </summary>
		protected void SaveVisuals(BinaryWriter writer){
			int count = Visuals.Count;
			writer.Write(count);
			for(int i = 0; i < count; i++){
				Visuals[i].Save(writer);
			}
		}

		protected void LoadVisuals(BinaryReader reader){
			int count = reader.ReadInt32();

			for(int i = 0; i < count; i++){
				AnomalyVisualData temp =  new AnomalyVisualData();
				temp.Load(reader);
				Visuals.Add(temp);
			}
			
		}

		#endregion

		/// <summary>
		/// Save writes this as the first byte of every record; it returns 0, so every record begins
		/// with a zero byte.
		/// </summary>
		private byte version {
			get{ return 0; }
		}

		#region Shadows

		/// <summary>
		/// The color is encoded by UsefulServer, followed by the float density.
		/// </summary>
		protected void SaveShadows(BinaryWriter writer){
			UsefulServer.SerializeColor(writer, FillColor);
			writer.Write(FillDensity);
		}

		protected void LoadShadows (BinaryReader reader){
			FillColor = UsefulServer.DeSerializeColor(reader);
			FillDensity = reader.ReadSingle();
		}
		#endregion

		#endregion

		#endregion
				

		/// <summary>
		/// Header layout: version byte, Type as int, Label as a length-prefixed string, PropertyID,
		/// the two popup bools, then the artifact count and ints. Example: Label "New Property" (12
		/// ASCII characters) with no artifacts gives 1 + 4 + 13 + 4 + 2 + 4 = 28 bytes before any
		/// section.
		/// </summary>
		public void Save( BinaryWriter writer){
			writer.Write(version);

			writer.Write((int)Type);
			writer.Write(Label);
			writer.Write(PropertyID);

			writer.Write(PopupOnScrewNut);
			writer.Write(PopupOnEntrance);

			int count = ArtifactsReaction.Count;
			writer.Write(count);
			for(int i = 0; i < count; i++)
			{
				writer.Write(ArtifactsReaction[i]);
			}

			// Sections follow in a fixed order: effects, visuals, grow curve, scale, damage,
			// noise, movement, conditions, bonus, prefab, shadow, subgraph, collider. Load checks
			// the same flags in the same order, so a new section must go at the same position in
			// both methods.
			if((Type & AnomalyPropertyType.EFFECTS) == AnomalyPropertyType.EFFECTS){
				SaveEffects(writer);
			}	
			if((Type & AnomalyPropertyType.VISUALS) == AnomalyPropertyType.VISUALS){
				SaveVisuals(writer);
			}
			if((Type & AnomalyPropertyType.GROWCURVE) == AnomalyPropertyType.GROWCURVE){
				SaveGrowCurve(writer);
			}
			if((Type & AnomalyPropertyType.SCALEMOD) == AnomalyPropertyType.SCALEMOD){
				SaveScaleMod(writer);
			}		
			if((Type & AnomalyPropertyType.DAMAGEMOD) == AnomalyPropertyType.DAMAGEMOD){
				SaveDamageMod(writer);
			}
			if ((Type & AnomalyPropertyType.NOISEEFFECT) == AnomalyPropertyType.NOISEEFFECT){
				SaveNoiseEffect(writer);
			}
			if((Type & AnomalyPropertyType.MOVEMENT) == AnomalyPropertyType.MOVEMENT){
				SaveMovement(writer);
			}
			if((Type & AnomalyPropertyType.CONDITIONS) == AnomalyPropertyType.CONDITIONS){
				SaveConditions(writer); //Do not delete Conditions from Type if it is use by mods
			}
			if((Type & AnomalyPropertyType.BONUS) == AnomalyPropertyType.BONUS){
				SaveBonuses(writer);
			}
			if((Type & AnomalyPropertyType.PREFAB) == AnomalyPropertyType.PREFAB){
				SavePrefabs(writer);
			}
			if((Type & AnomalyPropertyType.SHADOW) == AnomalyPropertyType.SHADOW){
				SaveShadows(writer);
			}
			if((Type & AnomalyPropertyType.SUBGRAPH) == AnomalyPropertyType.SUBGRAPH){
				SaveSubgraph(writer);
			}
			if((Type & AnomalyPropertyType.COLLIDER) == AnomalyPropertyType.COLLIDER){
				SaveCollider(writer);
			}
		}


		/// <summary>
		/// Reads the header, assigns Type from the stream, then dispatches on it. Fields outside
		/// the sections named by Type keep their previous values, and list sections other than
		/// prefabs and screw-nut cooldowns append, so the loaded lists equal the saved ones only
		/// when they start empty.
		/// </summary>
		public void Load( BinaryReader reader)
		{
			// This class stores the byte but does not branch on it, so every stream is read with
			// the same layout.
			CurVersion = reader.ReadByte();
			Type = (AnomalyPropertyType)reader.ReadInt32();
			Label = reader.ReadString();
			PropertyID = reader.ReadInt32();

			PopupOnScrewNut = reader.ReadBoolean();
			PopupOnEntrance = reader.ReadBoolean();
			int count = reader.ReadInt32();
			for(int i = 0; i < count; i++) {
				int elemNum = reader.ReadInt32();
				ArtifactsReaction.Add(elemNum);
			}			

			if((Type & AnomalyPropertyType.EFFECTS) == AnomalyPropertyType.EFFECTS){
				LoadEffects(reader);
			}			
			if((Type & AnomalyPropertyType.VISUALS) == AnomalyPropertyType.VISUALS){
				LoadVisuals(reader);
			}
			if((Type & AnomalyPropertyType.GROWCURVE) == AnomalyPropertyType.GROWCURVE){
				LoadGrowCurve(reader);
			}
			if((Type & AnomalyPropertyType.SCALEMOD) == AnomalyPropertyType.SCALEMOD){
				LoadScaleMod(reader);
			}
			if((Type & AnomalyPropertyType.DAMAGEMOD) == AnomalyPropertyType.DAMAGEMOD){
				LoadDamageMod(reader);
			}
			if((Type & AnomalyPropertyType.NOISEEFFECT) == AnomalyPropertyType.NOISEEFFECT){
				LoadNoiseEffect(reader);
			}
			if((Type & AnomalyPropertyType.MOVEMENT) == AnomalyPropertyType.MOVEMENT){
				LoadMovement(reader);
			}
			if((Type & AnomalyPropertyType.CONDITIONS) == AnomalyPropertyType.CONDITIONS){
				LoadConditions(reader);	//Do not delete Conditions from Type if it is use by mods
			}
			if((Type & AnomalyPropertyType.BONUS) == AnomalyPropertyType.BONUS){
				LoadBonuses(reader);
			}
			if((Type & AnomalyPropertyType.PREFAB) == AnomalyPropertyType.PREFAB){
				LoadPrefabs(reader);
			}
			if((Type & AnomalyPropertyType.SHADOW) == AnomalyPropertyType.SHADOW){
				LoadShadows(reader);
			}
			if((Type & AnomalyPropertyType.SUBGRAPH) == AnomalyPropertyType.SUBGRAPH){
				LoadSubgraph(reader);
			}
			if((Type & AnomalyPropertyType.COLLIDER) == AnomalyPropertyType.COLLIDER){
				LoadCollider(reader);
			}
			// END carries no payload; checking it consumes no bytes.
			if((Type & AnomalyPropertyType.END) == AnomalyPropertyType.END){

			}
			
		}
	}
}
