/*
 * Moves the AI toward its aggression target while aggression stays between the Wander and Search
 * thresholds. When HasTrigger is set, it turns the AI's unrest flag on at entry and off at exit.
 * Losing the target sets shouldLeave, which the Wander transition reads.
 */
using UnityEngine;

namespace AIHelpers
{
	[System.Serializable]
	public class AIUnrestProperties
	{
		public bool HasTrigger;
		public float MinAgression = 5f;
	}

	public class AIUnrestState : AIState
	{
		AIUnrestProperties properties;
		bool shouldLeave;

		public AIUnrestState(BetterAI ai, AIUnrestProperties properties) : base (ai)
		{
			this.properties = properties;
		}

		public override AIStateType Type { get { return AIStateType.Unrest; } }

		public override void InitTransitions()
		{
			int index = -1;

			// The Wander transition is added first, so dropping below MinAgression or losing the
			// target wins over reaching the Search threshold.
			index = myAI.UsedStates.IndexOf(AIStateType.Wander);
			if (index >= 0)
			{
				var t = new AIStateTransition();
				t.Destination = myAI.possibleStates[index];
				t.Condition = () =>
				{
					return myAI.Agression < properties.MinAgression || shouldLeave;
				};
				transitions.Add(t);
			}

			index = myAI.UsedStates.IndexOf(AIStateType.Search);
			if (index >= 0)
			{
				var t = new AIStateTransition();
				t.Destination = myAI.possibleStates[index];
				t.Condition = () =>
				{
					return myAI.Agression >= myAI.SearchingProperties.MinAgression;
				};
				transitions.Add(t);
			}
		}

		public override void StateStart()
		{
			if (properties.HasTrigger)
				myAI.SetUnrest(true);
			// Cleared on every entry, so a target lost during an earlier visit doesn't force an
			// immediate exit.
			shouldLeave = false;
		}

		public override AIState Act ()
		{
			var target = myAI.AgressionProperties.GetTargetPosition();
			if (!target.HasValue)
			{
				shouldLeave = true;
			}
			else
			{
				myAI.MoveTowards(target.Value, 1f, 0f, 0f, false, true);
			}
			return base.Act();
		}

		public override void StateEnd()
		{
			if (properties.HasTrigger)
				myAI.SetUnrest(false);
		}
	}
}
