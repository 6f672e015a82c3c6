/*
 * One helper rule, held as a component on its own GameObject under the HelperSystem. It carries
 * the display settings that HelperSystem.Tick acts on plus a list of condition groups joined by
 * operations. IsTriggered evaluates this chain and, outside dry runs, records each change of
 * result and reports it to the player's HelperState, which can later restore time and counter
 * through ApplyState. Save writes a versioned record; Load reads it back, reading each later-added
 * field only if the saved version includes it and creating the child condition group objects as it
 * goes.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;

namespace Helper
{
	[ExecuteInEditMode]
	public class HelperGroup : CachedMonoBehaviour, ISerializable
	{
		public HelperSystem Owner;
		public bool IsCritical;
		public bool IsSingleShot = true;
		/// <summary>
		/// Non-permanent groups lose their stored trigger state when the player dies, through
		/// HelperState.ProcessPlayerDeath.
		/// </summary>
		public bool IsPermanent = true;
		public bool IsSpecial;
		public bool OfferPurchase;
		public bool OfferLootModeChange;
		public bool DisableInTutorialMode;
		public PlatformTypes PlatformType;
		public int UniqueID;

		public bool IsInsignificant = true;
		public bool ShowMessage = true;
		public UIInfoBox.BackgroundTypes MessageBackgroundType;
		public MessageTypes MessageType;
		public MapTypes MapType = MapTypes.ANY;
		public QuestTaskDescriptor.UIHilightedElementTypes HilightElementType;
		public QuestTaskDescriptor.UIHilightTypes HilightType = QuestTaskDescriptor.UIHilightTypes.BOTTOM;
		public int HilightTargetID = -1;
		public float HilightDuration = 3f;
		public float MessageDuration = 4f;
		public string MesageLocalizationKey = string.Empty;
		public string SoundName = string.Empty;
		public int SoundVolumePercent = 100;

		public List<Operations> OperationsList = new List<Helper.Operations>();
		public List<HelperConditionsGroup> ConditionGroupsList = new List<HelperConditionsGroup>();
		
		/// <summary>
		/// Current format version written by Save; Load understands fields added in every version
		/// up to this one.
		/// </summary>
		private byte version = 9;
		private float TriggerTime;
		private int TriggerCounter;
		/// <summary>
		/// Last evaluation result seen outside a dry run; it is neither saved nor restored by
		/// ApplyState.
		/// </summary>
		private bool bWasTriggered;
		
		/// <summary>
		/// Awake.
		/// </summary>
		private void Awake()
		{
			// Groups built by HelperSystem.Load get their ID from the data afterwards, so no fresh
			// ID is drawn while loading.
			if (!HelperSystem.IsHelperSystemLoading)
			{
				UniqueID = HelperSystem.GetUniqueHelperGroupID();
			}
		}
		
		public bool IsTriggered(bool bDryRun)
		{
			bool bResult = GetEvaluationResult();
			// Only a change of result counts, in either direction, so the counter grows on both
			// rising and falling edges; dry runs never change state.
			if (!bDryRun && (bWasTriggered != bResult))
			{
				bWasTriggered = bResult;
				TriggerTime = Time.time;
				TriggerCounter++;
				
				FPSPlayer.Instance.HelperState.RegisterTriggeredGroup(this, TriggerTime, TriggerCounter);
			}
			return bResult;
		}
		
		public float GetTriggerTime()
		{
			return TriggerTime;
		}
		
		public int GetTriggerCounter()
		{
			return TriggerCounter;
		}
		
		public void ApplyState(HelperGroupState state)
		{
			TriggerTime = state.TriggerTime;
			TriggerCounter = state.TriggerCounter;
		}
		
		/// <summary>
		/// 
		/// </summary>
		/// <returns>
		/// The evaluation result.
		/// </returns>
		private bool GetEvaluationResult()
		{
			// With no condition groups the rule never triggers; a single group decides alone.
			bool bResult = (ConditionGroupsList.Count > 0) ? ConditionGroupsList[0].GetEvaluationResult() : false;
			if (ConditionGroupsList.Count < 2)
			{
				return bResult;
			}
			
			bool bCurrentValue = false;
			for (int i = 1; i < ConditionGroupsList.Count; i++)
			{
				HelperConditionsGroup group = ConditionGroupsList[i];
				// A null slot counts as true.
				bCurrentValue = (group != null) ? group.GetEvaluationResult() : true;
				
				// Needs one operation per pair of adjacent groups; SynchOperationsList pads the
				// list to that size.
				Operations operation = OperationsList[i - 1];
				// Each comparison is between neighbouring results, not an accumulated value. A
				// failed comparison ends in false unless its operation is OR and later groups
				// remain, in which case evaluation moves on with the current group's value.
				// Reaching the end means true.
				bool bIsIntermediateOR = (operation == Operations.OR) && (i != ConditionGroupsList.Count - 1);
				if (!HelperData.Compare(bResult, bCurrentValue, operation) && !bIsIntermediateOR)
				{
					return false;
				}
				bResult = bCurrentValue;
			}
			return true;
		}
		
		/// <summary>
		/// SynchOperationsList this instance.
		/// </summary>
		public void SynchOperationsList()
		{
			// Pads with AND until there are Count - 1 operations, e.g. 4 condition groups and 1
			// operation gain 2 ANDs; surplus operations are kept.
			while (ConditionGroupsList.Count - 1 > OperationsList.Count)
			{
				OperationsList.Add(Operations.AND);
			}
		}
		
		public void Save(System.IO.BinaryWriter writer)
		{
			writer.Write(version);
			writer.Write(IsCritical);
			writer.Write(IsSingleShot);
			writer.Write(IsPermanent);
			writer.Write(IsSpecial);
			writer.Write(OfferPurchase);
			writer.Write(OfferLootModeChange);
			writer.Write(DisableInTutorialMode);
			writer.Write(IsInsignificant);
			writer.Write((byte)PlatformType);
			writer.Write(UniqueID);
			writer.Write(ShowMessage);
			writer.Write((byte)MessageBackgroundType);
			writer.Write((byte)MessageType);
			writer.Write((byte)MapType);
			writer.Write((byte)HilightElementType);
			// Highlight details are stored only when an element is highlighted, and Load applies
			// the same test.
			if (HilightElementType != QuestTaskDescriptor.UIHilightedElementTypes.NONE)
			{
				writer.Write((byte)HilightType);
				writer.Write(HilightTargetID);
				writer.Write(HilightDuration);
			}
			writer.Write(MessageDuration);
			writer.Write(MesageLocalizationKey);
			writer.Write(SoundName);
			writer.Write(SoundVolumePercent);
			
			// Only operations that join existing groups are written, e.g. 3 groups and 5
			// operations write 2.
			int operationsCount = Mathf.Min(OperationsList.Count, ConditionGroupsList.Count - 1);
			writer.Write(operationsCount);
			for (int i = 0; i < operationsCount; i++)
			{
				writer.Write((byte)OperationsList[i]);
			}
			
			writer.Write(ConditionGroupsList.Count);
			for (int i = 0; i < ConditionGroupsList.Count; i++)
			{
				HelperConditionsGroup group = ConditionGroupsList[i];
				bool bIsValid = (group != null);
				// The validity flag keeps null slots, so positions still line up with the
				// operations after loading.
				writer.Write(bIsValid);
			
				if (bIsValid)
				{
					writer.Write(group.name);
					group.Save(writer);
				}
			}
		}
		
		public void Load(BinaryReader reader)
		{
			OperationsList.Clear();
			ConditionGroupsList.Clear();
			
			byte savedVersion = reader.ReadByte();
			// A field added in a later format is read only when the saved version includes it;
			// older data leaves it at its default. The read order must match Save exactly, and it
			// does not follow version order.
			if (savedVersion >= 6)
			{
				IsCritical = reader.ReadBoolean();
			}
			IsSingleShot = reader.ReadBoolean();
			IsPermanent = reader.ReadBoolean();
			IsSpecial = reader.ReadBoolean();
			if (savedVersion >= 4)
			{
				OfferPurchase = reader.ReadBoolean();
			}
			if (savedVersion >= 5)
			{
				OfferLootModeChange = reader.ReadBoolean();
			}
			
			if (savedVersion >= 8)
			{
				DisableInTutorialMode = reader.ReadBoolean();
			}
			
			if (savedVersion >= 9)
			{
				IsInsignificant = reader.ReadBoolean();
			}
			
			if (savedVersion >= 7)
			{
				PlatformType = (PlatformTypes) reader.ReadByte();
			}
			
			UniqueID = reader.ReadInt32();
			ShowMessage = reader.ReadBoolean();
			if (savedVersion >= 3)
			{
				MessageBackgroundType = (UIInfoBox.BackgroundTypes)reader.ReadByte();
			}
			MessageType = (MessageTypes)reader.ReadByte();
			if (savedVersion >= 1)
			{
				MapType = (MapTypes)reader.ReadByte();
			}
			if (savedVersion >= 2)
			{
				HilightElementType = (QuestTaskDescriptor.UIHilightedElementTypes)reader.ReadByte();
				if (HilightElementType != QuestTaskDescriptor.UIHilightedElementTypes.NONE)
				{
					HilightType = (QuestTaskDescriptor.UIHilightTypes)reader.ReadByte();
					HilightTargetID = reader.ReadInt32();
					HilightDuration = reader.ReadSingle();
				}
			}
			MessageDuration = reader.ReadSingle();
			MesageLocalizationKey = reader.ReadString();
			SoundName = reader.ReadString();
			SoundVolumePercent = reader.ReadInt32();
			
			int operationsCount = reader.ReadInt32();
			for (int i = 0; i < operationsCount; i++)
			{
				Operations operation = (Operations)reader.ReadByte();
				OperationsList.Add(operation);
			}
			
			int conditionsGroupsCount = reader.ReadInt32();
			for (int i = 0; i < conditionsGroupsCount; i++)
			{
				bool bIsValid = reader.ReadBoolean();
				if (bIsValid)
				{
					string name = reader.ReadString();
					GameObject conditionsGroupGameObject = new GameObject(name);
					HelperConditionsGroup group = conditionsGroupGameObject.AddComponent<HelperConditionsGroup>();
					group.CachedTransform.parent = CachedTransform;
					group.Owner = this;
				
					// The group is listed and given its owner before it reads its own data.
					ConditionGroupsList.Add(group);
					group.Load(reader);
				}
				else
				{
					ConditionGroupsList.Add(null);
				}
			}
		}
	}
}
