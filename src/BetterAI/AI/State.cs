/*
 * Supplies the base class for AI states, plus a factory that maps each AIStateType to its state
 * class and the AI's matching property block. Each state owns a list of transitions filled by
 * InitTransitions. The default Act returns the destination of the first transition whose condition
 * holds, or else the state itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace AIHelpers
{
	public class AIStateTransition
	{
		public AIState Destination;
		public Func<bool> Condition;
	}

	public abstract class AIState
	{
		protected BetterAI myAI;
		protected Transform myTransform;
		protected CharacterDamage myCharacterDamage;
		public abstract AIStateType Type { get; }

		protected List<AIStateTransition> transitions = new List<AIStateTransition>();

		/// <summary>
		/// Caches the AI's transform and damage component for subclasses.
		/// </summary>
		public AIState(BetterAI ai)
		{
			myAI = ai;
			myTransform = ai.CachedTransform;
			myCharacterDamage = ai.characterDamage;
		}

		public abstract void InitTransitions();

		public virtual AIState Act()
		{
			// Transitions are checked in the order they were added, so registration order sets
			// their priority.
			for (int i = 0, c = transitions.Count; i < c; i ++)
			{
				if (transitions[i].Condition())
					return transitions[i].Destination;
			}
			return this;
		}

		public abstract void StateStart();
		public abstract void StateEnd();

		public virtual void ProcessDamaging(float amount)
		{

		}
	}

	public static class AIStateFactory
	{
		public static AIState GetStateByType (AIStateType type, BetterAI ai)
		{
			switch (type)
			{
			case AIStateType.Wander: return new AIWanderingState(ai, ai.WanderingProperties);
			case AIStateType.Search: return new AISearchingState(ai, ai.SearchingProperties);
			case AIStateType.MeleeAttack: return new AIAttackingState(ai, ai.MeleeAttackingProperties, false);
			case AIStateType.RangedAttack: return new AIAttackingState(ai, ai.RangedAttackingProperties, true);
			case AIStateType.Unrest: return new AIUnrestState(ai, ai.UnrestProperties);
			case AIStateType.Kite: return new AIKitingState(ai, ai.KitingProperties);
			case AIStateType.Nightmare: return new AINightmareState(ai, ai.NightmareProperties);
			case AIStateType.Flying: return new AIFlyingState(ai, ai.FlyingProperties);
			case AIStateType.Holder: return new AIHolderState(ai, ai.HolderProperties);
			// Unknown types are logged and yield null.
			default: Debug.LogError("Unknown state type: " + type.ToString()); break;
			}
			return null;
		}
	}
}
