/*
 * Defines the conditions a helper conditions group evaluates, each reading some piece of game
 * state (anomalies, player statistics, locations, time of day, entities) and answering true or
 * false. The base Condition holds a NOT flag that inverts the result in GetEvaluationResult, and
 * its Save writes a version byte and NOT first; subclasses append their own fields and read them
 * back in the same order in Load. ConditionsFactory maps a ConditionTypes value to a concrete
 * class, and Clone uses it so the copy has the right type before cloneCondition copies fields.
 * Several conditions cache a lookup or a list in Evaluate that GetCurrentValue then reads.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;
using Helper;

#region CONDITIONS_LIST

namespace Helper
{
	/// <summary>
	/// True while the player is inside at least one anomaly of AnomalyType and of the chosen moving
	/// or static kind, as counted by CripplingAnomaly.
	/// </summary>
	public class AnomalyEnterCondition
		: Condition
	{
	    public AnomalyTypes AnomalyType;
		public bool IsMovingAnomaly = false;

		public AnomalyEnterCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type){}
		protected override bool Evaluate ()
		{
		    return CripplingAnomaly.GetEnteredAnomaliesCount(AnomalyType, IsMovingAnomaly) > 0;
		}
		/// <summary>
		/// Copies the type-specific fields after the base has copied version and NOT. The cast
		/// holds because Clone builds the target through the factory using the same ConditionTypes
		/// value.
		/// </summary>
		protected override void cloneCondition(Condition newCondition)
		{
			base.cloneCondition (newCondition);
			AnomalyEnterCondition newEnterCondition = (AnomalyEnterCondition)newCondition;
		    newEnterCondition.AnomalyType = AnomalyType;
			newEnterCondition.IsMovingAnomaly = IsMovingAnomaly;
		}
		/// <summary>
		/// Writes the anomaly type as a single byte after the base header; Load must read the
		/// fields back in this same order.
		/// </summary>
		public override void Save (BinaryWriter writer)
		{
			base.Save (writer);
		    writer.Write((byte)AnomalyType);
			writer.Write (IsMovingAnomaly);
		}
		public override void Load (BinaryReader reader)
		{
			base.Load (reader);
		    AnomalyType = (AnomalyTypes)reader.ReadByte();
		    IsMovingAnomaly = reader.ReadBoolean();
		}
	}

	/// <summary>
	/// Compares the squared distance from the player to the nearest visible anomaly of the chosen
	/// type against Value squared, so no square root is taken.
	/// </summary>
	public class AnomalyVisibilityCondition
		: ValueComparisonCondition
	{
	    public AnomalyTypes AnomalyType = AnomalyTypes.ACID;
		public bool IsMovingAnomaly = false;
		/// <summary>
		/// Filled by Evaluate and read by GetCurrentValue, so GetCurrentValue only works after
		/// Evaluate has set it.
		/// </summary>
		private List<CripplingAnomaly> anomaliesList = null;

		public AnomalyVisibilityCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type){}
		protected override bool Evaluate ()
		{
			anomaliesList = CripplingAnomaly.GetAnomaliesByType(AnomalyType, IsMovingAnomaly);

			if(anomaliesList == null || anomaliesList.Count == 0)
				return false;

			float distValue = GetCurrentValue();

			// float.MaxValue is what GetCurrentValue returns when none of the listed anomalies is
			// visible, so the result is false whatever the comparison type.
			if(distValue == float.MaxValue)
				return false;

			// Value is a plain distance, and squaring it matches the squared distances: Value 10
			// is compared with 100, so an anomaly 8 units away (64) passes a less-than check.
			return HelperData.Compare (distValue, Value * Value, ComparisonType);
		}

		protected override float GetCurrentValue ()
		{
			float minSqrDist = float.MaxValue;
			for(int i = 0; i < anomaliesList.Count; i++)
			{
				CripplingAnomaly anomaly = anomaliesList[i];
				// Null entries and anomalies the player cannot see are skipped and never lower the
				// minimum.
				if(anomaly == null || !anomaly.IsVisibleByPlayer)
					continue;

                float sqrDist = (FPSPlayer.Instance.CachedTransform.position - anomaly.CachedTransform.position).sqrMagnitude;
				if(sqrDist < minSqrDist)
					minSqrDist = sqrDist;
			}

			return minSqrDist;
		}

		protected override void cloneCondition(Condition newCondition)
		{
			base.cloneCondition (newCondition);
			AnomalyVisibilityCondition newEnterCondition = (AnomalyVisibilityCondition)newCondition;
		    newEnterCondition.AnomalyType = AnomalyType;
			newEnterCondition.IsMovingAnomaly = IsMovingAnomaly;
		}
		public override void Save (BinaryWriter writer)
		{
			base.Save (writer);
            writer.Write((byte)AnomalyType);
			writer.Write (IsMovingAnomaly);
		}
		public override void Load (BinaryReader reader)
		{
			base.Load (reader);
            AnomalyType = (AnomalyTypes)reader.ReadByte();
			IsMovingAnomaly = reader.ReadBoolean();
		}
	}

    /// <summary>
    /// Works like the anomaly visibility check, but asks the random-anomaly system for the squared
    /// distance to the nearest visible anomaly, with float.MaxValue meaning none was found.
    /// </summary>
    public class AnyRandomAnomalyVisbilityCondition
        : ValueComparisonCondition
    {
        private float nearestAnomalySqrDistance = float.MaxValue;

        public AnyRandomAnomalyVisbilityCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }

        protected override bool Evaluate()
        {
            nearestAnomalySqrDistance = Anomalies.RandomAnomaly.GetNearestVisibleAnomalySqrDistance(FPSPlayer.Instance.CachedTransform.position);
            if (nearestAnomalySqrDistance == float.MaxValue)
                return false;

            return HelperData.Compare(nearestAnomalySqrDistance, Value * Value, ComparisonType);
        }

        /// <summary>
        /// Returns 0 because Evaluate does its own comparison and does not use this value.
        /// </summary>
        protected override float GetCurrentValue()
        {
            return 0f;
        }

        protected override void cloneCondition(Condition newCondition)
        {
            base.cloneCondition(newCondition);
            AnyRandomAnomalyVisbilityCondition newEnterCondition = (AnyRandomAnomalyVisbilityCondition)newCondition;
        }
    }


    /// <summary>
    /// With ID -1 it only asks whether any armor broke. With any other ID it defers to the base
    /// Evaluate, and GetCurrentValue supplies the broken-armor count for that item ID.
    /// </summary>
    public class BrokenArmorCondition
		: ValueComparisonConditionWithID
	{
		public BrokenArmorCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type){}
		protected override IdentifiersBase GetIdentifiers ()
		{
			return ItemIdentifiers.S;
		}
		protected override bool Evaluate ()
		{
			if(ID == -1)
				return GameClient.player.PlayerStatistics.WasAnyArmorBroken();
			else
				return base.Evaluate ();
		}
		
		protected override float GetCurrentValue ()
		{
			return GameClient.player.PlayerStatistics.GetBrokenArmorCount(ID);
		}
	}

	/// <summary>
	/// Follows the same pattern as the armor check. ID -1 means any broken weapon; any other ID
	/// defers to the base Evaluate with the broken-weapons count for that item.
	/// </summary>
	public class BrokenWeaponsCondition
		: ValueComparisonConditionWithID
	{
		public BrokenWeaponsCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type){}
		protected override IdentifiersBase GetIdentifiers ()
		{
			return ItemIdentifiers.S;
		}
		protected override bool Evaluate ()
		{
			if(ID == -1)
				return GameClient.player.PlayerStatistics.WasAnyWeaponBroken();
			else return base.Evaluate ();
		}

		protected override float GetCurrentValue ()
		{
			return GameClient.player.PlayerStatistics.GetBrokenWeaponsCount(ID);
		}
	}

	public class CaughtFishCountCondition
		: ValueComparisonCondition
	{
		public CaughtFishCountCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type){}
		protected override float GetCurrentValue ()
		{
			return GameClient.player.PlayerStatistics.TotalCaughtFishCount;
		}
	}

	public class CompletedTutorialQuestsCountCondition
		: ValueComparisonCondition
	{
		public CompletedTutorialQuestsCountCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type){}

		protected override float GetCurrentValue ()
		{
			return GameClient.player.PlayerData.CompletedTutorialQuestsCount;
		}
	}

	/// <summary>
	/// Evaluate returns true by default, so a subclass that does not override it always passes
	/// unless NOT is set.
	/// </summary>
	public class Condition
		: ISerializable
	{
		public	bool				NOT = false;
		public	ConditionTypes	Type;
		public	HelperConditionsGroup	Owner = null;

		/// <summary>
		/// Save writes the Version property, which is backed by version; Load stores the byte it
		/// reads in curVersion.
		/// </summary>
		protected byte version = 0;
		protected byte curVersion =0;

		public	Condition (HelperConditionsGroup owner, ConditionTypes type)
		{
			Owner = owner;
			Type = type;
		}

		protected virtual byte Version
		{
			get{ return version;}
		}
		
		protected virtual bool	Evaluate ()
		{
			return true;
		}
		protected virtual void	cloneCondition (Condition newCondition)
		{
			newCondition.version = version;
			newCondition.NOT = NOT;
		}

		/// <summary>
		/// Creates a blank condition of the same Type and Owner through the factory, then lets the
		/// virtual cloneCondition chain copy fields down the class hierarchy.
		/// </summary>
		public Condition Clone ()
		{
			Condition newCondition = ConditionsFactory.CreateCondition (Owner, Type);
			cloneCondition (newCondition);
			return newCondition;
		}

		/// <summary>
		/// NOT inverts the outcome: with NOT false the result equals Evaluate, and with NOT true an
		/// Evaluate of false yields true.
		/// </summary>
		public	bool		GetEvaluationResult ()
		{
			return Evaluate () == !NOT;
		}
		/// <summary>
		/// Every serialized condition starts with this byte and this bool; subclass overrides call
		/// base first and then append their own fields.
		/// </summary>
		public virtual void	Save (BinaryWriter writer)
		{
			writer.Write (Version);
			writer.Write (NOT);
		}
		public virtual void	Load (BinaryReader reader)
		{
			curVersion = reader.ReadByte();
			NOT = reader.ReadBoolean ();
		}
	}

	public static class ConditionsFactory
	{
		/// <summary>
		/// Any ConditionTypes value not listed falls to UnsupportedCondition. Every branch
		/// therefore creates a new object, and the result is never null.
		/// </summary>
		public static Condition CreateCondition(HelperConditionsGroup owner, ConditionTypes type)
		{
			Condition condition = null;
			switch (type) {
				case ConditionTypes.ANOMALY_ENTER:
					{
						condition = new AnomalyEnterCondition(owner, type);
						break;
					}
				case ConditionTypes.ANOMALY_VISIBILITY:
					{
						condition = new AnomalyVisibilityCondition(owner, type);	
						break;
					}
                case ConditionTypes.ANY_RANDOM_ANOMALY_VISIBILITY:
                    {
                        condition = new AnyRandomAnomalyVisbilityCondition(owner, type);
                        break;
                    }
                case ConditionTypes.BROKEN_ARMOR:
					{
						condition = new BrokenArmorCondition (owner, type);
						break;
					}
				case ConditionTypes.BROKEN_WEAPONS:
					{
						condition = new BrokenWeaponsCondition (owner, type);
						break;
					}
				case ConditionTypes.CAUGHT_FISH_COUNT:
					{
						condition = new CaughtFishCountCondition(owner, type);
						break;
					}
				case ConditionTypes.COMPLETED_TUTORIAL_QUESTS_COUNT:
					{
						condition = new CompletedTutorialQuestsCountCondition(owner, type);
						break;
					}
				case ConditionTypes.CRAFT_PLACEHOLDERS_COUNT:
					{
						condition = new CraftPlaceholdersCountCondition(owner, type);
						break;
					}
				case ConditionTypes.DEBUFFS_COUNT:
					{
						condition = new DebuffsCountCondition(owner, type);
						break;
					}
				case ConditionTypes.EVAC_ZONE_DISTANCE:
					{
						condition = new EvacuationZoneDistanceCondition(owner, type);
						break;
					}
				case ConditionTypes.FLYING_OBJECTS_COUNT:
					{
						condition = new FlyingObjectsCountCondition(owner, type);
						break;
					}
				case ConditionTypes.GAME_DAY:
					{
						condition = new GameDayCondition(owner, type);
						break;
					}
				case ConditionTypes.GAME_HOUR:
					{
						condition = new GameHoursCondition(owner, type);
						break;
					}
				case ConditionTypes.HELPER_AREA_ENTER:
                    {
						condition = new HelperAreaEnterCondition(owner, type);
						break;
					}
				case ConditionTypes.INTERACTIVE_OBJECT_HITS_COUNT:
					{
						condition = new InteractiveObjectHitsCount(owner, type);
						break;
					}
				case ConditionTypes.INTERACTIVE_OBJECT_VISIBILITY:
					{
						condition = new InteractiveObjectVisibilityCondition(owner, type);	
						break;
					}
				case ConditionTypes.IS_PLAYER_IN_OBSERVER_MODE:
					{
						condition = new IsPlayerInObserverModeCondition(owner, type);
						break;
					}
				case ConditionTypes.IS_PLAYER_OVERWEIGHT:
					{
						condition = new IsPlayerOverweightCondition(owner, type);
						break;
					}
				case ConditionTypes.IS_TUTORIAL_OVER:
					{
						condition = new IsTutorialOverCondition(owner, type);
						break;
					}
				case ConditionTypes.IS_WEAPON_SELECTED:
					{
						condition = new IsWeaponSelectedCondition(owner, type);
						break;
					}
				case ConditionTypes.KILLED_MOBS:
					{
						condition = new KilledMobsCondition(owner, type);
						break;
					}
				case ConditionTypes.LOCATION_ENTER:
					{
						condition = new LocationEnterCondition (owner, type);
						break;
					}
				case ConditionTypes.LOCATION_STAY_TIME:
					{
						condition = new LocationStayCondition(owner, type);
						break;
					}
				case ConditionTypes.MOB_VISIBILITY:
					{
						condition = new MobVisibilityCondition(owner, type);
						break;
					}
				case ConditionTypes.NO_NOTICE_BOARD_CONTRACTS:
					{
						condition = new NoNoticeBoardContractsCondition(owner, type);
						break;
					}
				case ConditionTypes.OBJECT_VISIBILITY:
					{
						condition = new ObjectVisibilityTriggerCondition(owner, type);
						break;
					}
				case ConditionTypes.PICKED_ITEMS:
					{
						condition = new PickedItemsCondition(owner, type);
						break;
					}
				case ConditionTypes.PICKED_ITEM_TYPES:
					{
						condition = new PickedItemTypesCondition(owner, type);
						break;
					}
				case ConditionTypes.PICKED_WEAPONS:
					{
						condition = new PickedWeaponsCondition(owner, type);
						break;
					}
				case ConditionTypes.PLAYER_AMMO:
					{
						condition = new PlayerAmmoCondition(owner, type);
						break;
					}
				case ConditionTypes.PLAYER_CURRENT_VIRUS_GRADE:
					{
						condition = new PlayerCurrentVirusGradeCondition(owner, type);
						break;
					}
				case ConditionTypes.PLAYER_DEBUFFS_COUNT:
					{
						condition = new PlayerDebuffsCountCondition(owner, type);
						break;
					}
				case ConditionTypes.PLAYER_HEALTH:
					{
						condition = new PlayerHealthCondition(owner, type);
						break;
					}
				case ConditionTypes.PLAYER_INFECTIONS_COUNT:
					{
						condition = new PlayerViralInfectionsCount(owner, type);
						break;
					}
				case ConditionTypes.PLAYER_LEVEL:
					{
						condition = new PlayerLevelCondition(owner, type);
						break;
					}
				case ConditionTypes.PLAYER_MORALE:
					{
						condition = new PlayerMoraleCondition(owner, type);
						break;
					}
				case ConditionTypes.PLAYER_REVIVAL:
					{
						condition = new PlayerRevivalCondition(owner, type);
						break;
					}
				case ConditionTypes.PLAYER_SATIATION:
					{
						condition = new PlayerSatiationCondition(owner, type);
						break;
					}
				case ConditionTypes.PLAYER_TELEPORTATIONS_COUNT:
					{
						condition = new PlayerTeleportationsCount(owner, type);
						break;
					}
				case ConditionTypes.PLAYER_WATER_DEPTH:
					{
						condition = new PlayerWaterDepthCondition(owner, type);
						break;
					}
				case ConditionTypes.PLAYER_VIRUS_GRADE:
					{
						condition = new PlayerVirusGradeCondition(owner, type);
						break;
					}
				case ConditionTypes.PUDDLE_VISIBILITY:
					{
						condition = new PuddleVisibilityCondition(owner, type);	
						break;
					}
				case ConditionTypes.QUEST_TASKS_COUNT:
					{
						condition = new QuestTasksCountCondition(owner, type);
						break;
					}
				case ConditionTypes.RANDOM_ANOMALY_ENTER:
					{
						condition = new RandomAnomalyEnterCondition(owner, type);
						break;
					}
				case ConditionTypes.RULE_ACTIVATION:
					{
						condition = new ConditionsGroupTriggeredCondition(owner, type);
						break;
					}
				case ConditionTypes.SPECIAL_MOB_VISIBILITY:
					{
						condition = new SpecialMobVisibilityCondition(owner, type);
						break;
					}
				case ConditionTypes.TAKEN_QUEST_GIVER_QUESTS_COUNT:
					{
						condition = new TakenQuestGiverQuestCountCondition(owner, type);
						break;
					}
				case ConditionTypes.TASK_COMPLETION:
					{
						condition = new TaskCompletionCondition(owner, type);
						break;
					}
				case ConditionTypes.TASKS_COUNT:
					{
						condition = new TasksCountCondition(owner, type);
						break;
					}
				case ConditionTypes.USED_ITEMS:
					{
						condition = new UsedItemsCondition(owner, type);
						break;
					}
				default:
					condition = new UnsupportedCondition(owner, type);
					break;			
			}
			return condition;
		}
	}

	/// <summary>
	/// Checks another condition group of the same helper, found by name. In TIME mode it compares
	/// the seconds since that group last triggered; in COUNTER mode it compares how many times the
	/// group has triggered.
	/// </summary>
	public class ConditionsGroupTriggeredCondition
		: ValueComparisonCondition
	{
		public enum ComparisonModes
		{
			TIME,
			COUNTER
		}

		public string				ConditionGroupName = string.Empty;
		public ComparisonModes		ComparisonMode = ComparisonModes.TIME;
		/// <summary>
		/// Resolved on the first Evaluate and cached; while the name matches nothing, the lookup is
		/// repeated on every call.
		/// </summary>
		HelperGroup				group = null;

		public ConditionsGroupTriggeredCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type){}
		protected override bool Evaluate ()
		{
			if(group == null)
				group = Owner.Owner.Owner.GetConditionsGroup(ConditionGroupName);

			// In TIME mode a trigger time of 0 counts as never triggered, so the elapsed-time
			// comparison is skipped.
			if(group == null || (ComparisonMode == ComparisonModes.TIME && group.GetTriggerTime() == 0f))
				return false;

			return base.Evaluate ();
		}
		protected override float GetCurrentValue ()
		{
			// TIME returns elapsed seconds: a group triggered at 40 with Time.time at 55 gives 15.
			// COUNTER returns the trigger count. Either way it relies on Evaluate having set
			// group.
			return ComparisonMode == ComparisonModes.TIME ? 
					(Time.time - group.GetTriggerTime()) : group.GetTriggerCounter();
		}
		protected override void cloneCondition(Condition newCondition)
		{
			base.cloneCondition (newCondition);
			ConditionsGroupTriggeredCondition newConditionsGroupTriggeredCondition = (ConditionsGroupTriggeredCondition)newCondition;
			newConditionsGroupTriggeredCondition.ComparisonMode = this.ComparisonMode;
			newConditionsGroupTriggeredCondition.ConditionGroupName = this.ConditionGroupName;
		}
		public override void Save (BinaryWriter writer)
		{
			base.Save (writer);
			writer.Write ((byte)ComparisonMode);
			// The mode is written as a byte, then the group name as a length-prefixed string by
			// BinaryWriter.
			writer.Write (ConditionGroupName);
		}
		public override void Load (BinaryReader reader)
		{
			base.Load (reader);
			ComparisonMode = (ComparisonModes)reader.ReadByte ();
			ConditionGroupName = reader.ReadString ();
		}
	}

	/// <summary>
	/// Counts construction placeholders: all of them when ID is -1, otherwise only those whose
	/// recipe ID equals ID.
	/// </summary>
	public class CraftPlaceholdersCountCondition
		: ValueComparisonConditionWithID
	{
		public CraftPlaceholdersCountCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type){}
		protected override IdentifiersBase GetIdentifiers ()
		{
			return RecipeIdentifiers.S;
		}
		protected override float GetCurrentValue ()
		{
			if(ID == -1)
				return ConstructionPlaceholderTrigger.AllPlaceholders.Count;

			int count = 0;
			for(int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++)
			{
				ConstructionPlaceholder placeholder = ConstructionPlaceholderTrigger.AllPlaceholders [i].Placeholder;
				if (placeholder.RecipeID == ID) {	
					count++;
				}
			}
			return count;
		}
	}

	/// <summary>
	/// Counts the player's debuffs of DebuffType, or buffs of that type when IsBuff is set.
	/// </summary>
	public class DebuffsCountCondition
		: ValueComparisonCondition
	{
		public bool IsBuff = false;
		public Debuffs.DebuffType DebuffType = Debuffs.DebuffType.POISON;

		public DebuffsCountCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type){}
		protected override float GetCurrentValue ()
		{
			return GameClient.player.PlayerData.myDebuffsController.GetDebuffsCount(DebuffType, IsBuff);
		}
		protected override void cloneCondition(Condition newCondition)
		{
			base.cloneCondition (newCondition);
			DebuffsCountCondition newDebuffsCount = (DebuffsCountCondition)newCondition;
			newDebuffsCount.DebuffType = DebuffType;
			newDebuffsCount.IsBuff = IsBuff;
		}
		/// <summary>
		/// Writes DebuffType as one byte after the base header; Load reads it back from the same
		/// position.
		/// </summary>
		public override void Save (BinaryWriter writer)
		{
			base.Save (writer);
			writer.Write ((byte)DebuffType);
		}
		public override void Load (BinaryReader reader)
		{
			base.Load (reader);
			DebuffType = (Debuffs.DebuffType)reader.ReadByte ();
		}
	}

	/// <summary>
	/// Checks the distance to the nearest evacuation zone using squared distances inside Evaluate.
	/// GetCurrentValue returns 0 and is not used here.
	/// </summary>
	public class EvacuationZoneDistanceCondition
		: ValueComparisonCondition
	{
		/// <summary>
		/// The squared threshold is computed on the first evaluation and reused afterwards, so a
		/// later change to Value does not affect it.
		/// </summary>
		private	float?	sqrValue = null;

		public EvacuationZoneDistanceCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type){}
		
		protected override bool Evaluate ()
		{
			float sqrDist = 0f;

			// Returns false when the zone lookup reports no zone, before any comparison is made.
			if(!PlayerEvacuationZone.GetSquareDistanceToNearestZone(out sqrDist))
				return false;

			if(sqrValue == null)
				sqrValue = Value * Value;

			return HelperData.Compare(sqrDist, sqrValue.Value, ComparisonType);
		}

		protected override float GetCurrentValue ()
		{
			return 0f;
		}
	}

	public class FlyingObjectsCountCondition
		: ValueComparisonCondition
	{
		public FlyingObjectsCountCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type){}
		protected override float GetCurrentValue ()
		{
			return FlyingSaucer.AllSaucersAmount;
		}
	}

	public class GameDayCondition
		: ValueComparisonCondition
	{
		public GameDayCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type){}
		protected override float GetCurrentValue ()
		{
			return GameClient.player.PlayerData.Day;
		}
	}

	public class GameHoursCondition
		: ValueComparisonCondition
	{
		public GameHoursCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type){}

		protected override bool Evaluate ()
		{
			// Without a day controller there is no current hour, so the condition fails instead of
			// reading DayController.S.
			if(DayController.S == null)
				return false;

			return base.Evaluate ();
		}

		protected override float GetCurrentValue ()
		{
			return DayController.S.CurrentHour;
		}
	}

	/// <summary>
	/// Requires the player to have entered the helper area. When QuestTaskID is 0 or more, it also
	/// requires a quest task with that ID to be taken, and taken in the location now loaded.
	/// </summary>
	public class HelperAreaEnterCondition
		: Condition
	{
		public	int					HelperAreaID = -1;
		public	int					QuestTaskID = -1;


		public HelperAreaEnterCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type){}

		protected override bool Evaluate ()
		{
			bool hasPlayerEnteredArea = HelperAreaTrigger.HasPlayerEnteredArea(HelperAreaID);
			if(!hasPlayerEnteredArea)
				return false;
			
			if(QuestTaskID >= 0)
			{
				foreach(QuestTaskData questTask in GameClient.player.tasksManager.QuestTasks)
				{
					// All three checks must hold, and the first matching task returns true.
					if(questTask.IsTaken && questTask.TakenLocationID == GameClient.player.LoadedLocationID && questTask.ID == QuestTaskID)
						return true;
				}
				return false;				
			}

			return true;
		}
		
		protected override void cloneCondition(Condition newCondition)
		{
			base.cloneCondition (newCondition);
			HelperAreaEnterCondition newHelperAreaEnteredCondition = (HelperAreaEnterCondition)newCondition;
			newHelperAreaEnteredCondition.HelperAreaID = HelperAreaID;
			newHelperAreaEnteredCondition.QuestTaskID = QuestTaskID;
		}
		public override void Save (BinaryWriter writer)
		{
			base.Save (writer);
			writer.Write (HelperAreaID);
			writer.Write (QuestTaskID);
		}
		public override void Load (BinaryReader reader)
		{
			base.Load (reader);
			HelperAreaID = reader.ReadInt32 ();
			QuestTaskID = reader.ReadInt32 ();
		}
	}

	/// <summary>
	/// Compares hit counts on interactive objects of EntityType, either for one weapon type or
	/// summed over all weapon types when WeaponType is NONE.
	/// </summary>
	public class InteractiveObjectHitsCount
		: ValueComparisonCondition
	{
		public EntityController.EntityTypes EntityType = EntityController.EntityTypes.BUSH;
		public WeaponItem.Types WeaponType;

		/// <summary>
		/// Set by Evaluate from the hit map for that entity type and read by GetCurrentValue, so
		/// GetCurrentValue depends on Evaluate having run first.
		/// </summary>
		private Dictionary<WeaponItem.Types, int> hitsMap = null;
		
		public InteractiveObjectHitsCount(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type){}
		
		protected override bool Evaluate ()
		{
			if(!EntityController.EntityHitsMap.TryGetValue(EntityType, out hitsMap))
				return false;

			// Makes sure the indexer in GetCurrentValue finds the weapon key; with NONE no
			// particular key is needed.
			if(WeaponType != WeaponItem.Types.NONE && !hitsMap.ContainsKey(WeaponType))
				return false;
			
			return base.Evaluate ();
		}
		
		protected override float GetCurrentValue ()
		{
			if(WeaponType == WeaponItem.Types.NONE)
			{
				// Sums hits over all weapon types: per-weapon hits of 3 and 2 give 5.
				int sum = 0;
				foreach(KeyValuePair<WeaponItem.Types, int> pair in hitsMap)
				{
					sum += pair.Value;
				}
				return sum;
			}
			
			return (float)hitsMap[WeaponType];
		}
		
		protected override void cloneCondition(Condition newCondition)
		{
			base.cloneCondition (newCondition);
			InteractiveObjectHitsCount newEnterCondition = (InteractiveObjectHitsCount)newCondition;
			newEnterCondition.EntityType = EntityType;
			newEnterCondition.WeaponType = WeaponType;
		}
		public override void Save (BinaryWriter writer)
		{
			base.Save (writer);
			writer.Write ((byte)EntityType);
			writer.Write ((byte)WeaponType);
		}
		public override void Load (BinaryReader reader)
		{
			base.Load (reader);
			EntityType = (EntityController.EntityTypes)reader.ReadByte ();
			WeaponType = (WeaponItem.Types)reader.ReadByte ();
		}
	}

	/// <summary>
	/// Compares the squared distance from the player to the nearest visible active entity of
	/// EntityType against Value squared, as in the anomaly visibility check.
	/// </summary>
	public class InteractiveObjectVisibilityCondition
		: ValueComparisonCondition
	{
		private HashSet<EntityController> entitiesSet = null;
		public EntityController.EntityTypes EntityType = EntityController.EntityTypes.BUSH;
		
		public InteractiveObjectVisibilityCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type){}
		
		protected override bool Evaluate ()
		{
			// An empty map means no entities are active at all.
			if(EntityController.ActiveEntitiesMap.Count == 0)
				return false;
			
			entitiesSet = EntityController.ActiveEntitiesMap[EntityType];
			if(entitiesSet.Count == 0)
				return false;
			
			float distValue = GetCurrentValue();
			
			if(distValue == float.MaxValue)
				return false;
			
			return HelperData.Compare (distValue, Value * Value, ComparisonType);
		}
		
		protected override float GetCurrentValue ()
		{
			float minSqrDist = float.MaxValue;
			foreach(EntityController entity in entitiesSet)
			{
				// Null entities and entities the player cannot see are skipped; if none remain,
				// float.MaxValue is returned and Evaluate fails.
				if(entity == null || !entity.IsVisibleByPlayer)
					continue;
				
                float sqrDist = (FPSPlayer.Instance.CachedTransform.position - entity.CachedTransform.position).sqrMagnitude;
				if(sqrDist < minSqrDist)
					minSqrDist = sqrDist;
			}
			
			return minSqrDist;
		}
		
		protected override void cloneCondition(Condition newCondition)
		{
			base.cloneCondition (newCondition);
			InteractiveObjectVisibilityCondition newEnterCondition = (InteractiveObjectVisibilityCondition)newCondition;
			newEnterCondition.EntityType = EntityType;
		}
		public override void Save (BinaryWriter writer)
		{
			base.Save (writer);
			writer.Write ((byte)EntityType);
		}
		public override void Load (BinaryReader reader)
		{
			base.Load (reader);
			EntityType = (EntityController.EntityTypes)reader.ReadByte ();
		}
	}

	public class IsTutorialOverCondition
		: Condition
	{
		public IsTutorialOverCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type){}
		protected override bool Evaluate ()
		{
			// Passes outside story mode; in story mode it passes only once the tutorial is over.
			return !GlobalPlayerData.S.IsStoryMode() || GameClient.player.PlayerData.IsTutorialOver;
		}
	}

	public class IsWeaponSelectedCondition
		: Condition
	{
		public IsWeaponSelectedCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) {}

		public WeaponItem.Types WeaponType = WeaponItem.Types.ASSAULT_RIFLE;

		protected override bool Evaluate ()
		{
			// Takes the weapon in the currently selected slot; an empty slot fails the condition.
			WeaponItem selectedWeapon = GameClient.player.InventorySlots.GetWeapon(GameClient.player.InventorySlots.GetWeaponIndex());
			return selectedWeapon != null && selectedWeapon.WeaponType == WeaponType;
		}

		protected override void cloneCondition(Condition newCondition)
		{
			base.cloneCondition(newCondition);
			IsWeaponSelectedCondition newEnterCondition = (IsWeaponSelectedCondition)newCondition;
			newEnterCondition.WeaponType = WeaponType;
		}

		public override void Save(BinaryWriter writer)
		{
			base.Save(writer);
			writer.Write((byte)WeaponType);
		}

		public override void Load(BinaryReader reader)
		{
			base.Load(reader);
			WeaponType = (WeaponItem.Types)reader.ReadByte();
		}
	}

	public class KilledMobsCondition
		: ValueComparisonConditionWithID
	{
		public KilledMobsCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type){}
		protected override IdentifiersBase GetIdentifiers ()
		{
			return MobIdentifiers.S;
		}
		protected override bool Evaluate ()
		{
			// ID -1 asks whether any mob was killed; any other ID runs the base Evaluate with the
			// kill count for that mob ID.
			if(ID == -1)
				return GameClient.player.PlayerStatistics.WasAnyMobKilled();
			else
				return base.Evaluate ();
		}
		protected override float GetCurrentValue ()
		{
			return GameClient.player.PlayerStatistics.GetMobKillsCount(ID);
		}
	}

	public class LocationEnterCondition
		: Condition
	{
		public	string	LocationName = string.Empty;
		/// <summary>
		/// Resolved from LocationName on first use and cached. It is neither saved nor cloned, so a
		/// copy resolves it again.
		/// </summary>
		private	int	LocationID = -1;
		public LocationEnterCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type){}
		protected override bool Evaluate ()
		{
			// With an empty name, any loaded location passes.
			if(LocationName.Length == 0)
				return GameClient.player.LoadedLocationID != -1;

			if(LocationID == -1 && LocationName.Length > 0)
			{
				LocationData locData = LocationsManager.S.FindLocationData(LocationName);
				// An unknown name fails this call and leaves LocationID at -1, so the lookup is
				// tried again next time.
				if(locData != null)
					LocationID = locData.ID;
				else
					return false;
			}
			return GameClient.player.LoadedLocationID != -1 && GameClient.player.LoadedLocationID == LocationID;
		}
		protected override void cloneCondition(Condition newCondition)
		{
			base.cloneCondition (newCondition);
			LocationEnterCondition newLocationEnteredCondition = (LocationEnterCondition)newCondition;
			newLocationEnteredCondition.LocationName = LocationName;
		}
		public override void Save (BinaryWriter writer)
		{
			base.Save (writer);
			writer.Write (LocationName);
		}
		public override void Load (BinaryReader reader)
		{
			base.Load (reader);
			LocationName = reader.ReadString ();
		}
	}

	/// <summary>
	/// Compares the whole seconds spent since the player entered the current location, optionally
	/// restricted to one named location.
	/// </summary>
	public class LocationStayCondition
		: ValueComparisonCondition
	{
		public	float				StayTime = 0;
		public	string				LocationName = string.Empty;
		protected		int				LocationID = -1;

		public LocationStayCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type){}
		protected override float GetCurrentValue ()
		{
			// Floors the seconds since entry: 12.7 seconds gives 12.
			return Mathf.Floor(Time.time - FPSPlayer.Instance.LocationEntryTime);
		}
		protected override bool Evaluate ()
		{
			if(LocationName.Length == 0)
				return GameClient.player.LoadedLocationID != -1 ? base.Evaluate () : false;
			
			// If the name is not found, LocationID stays -1. Because the loaded ID must also
			// differ from -1, the condition then fails.
			if(LocationID == -1) {
				LocationData locData = LocationsManager.S.FindLocationData (LocationName);
				if (locData != null)
						LocationID = locData.ID;
			} 

			// Runs the base comparison on GetCurrentValue only when the loaded location matches;
			// otherwise returns false.
			return GameClient.player.LoadedLocationID != -1 && GameClient.player.LoadedLocationID == LocationID ? base.Evaluate () : false;
		}
		protected override void cloneCondition(Condition newCondition)
		{
			base.cloneCondition (newCondition);
			LocationStayCondition newLocationStayedCondition = (LocationStayCondition)newCondition;
			newLocationStayedCondition.LocationName = LocationName;
			newLocationStayedCondition.StayTime = StayTime;
		}
		public override void Save (BinaryWriter writer)
		{
			base.Save (writer);
			writer.Write (LocationName);
			// StayTime is written as a float after the name and read back with ReadSingle.
			writer.Write (StayTime);
		}
		public override void Load (BinaryReader reader)
		{
			base.Load (reader);
			LocationName = reader.ReadString();
			StayTime = reader.ReadSingle();
		}
	}
}
#endregion CONDITIONS_LIST
