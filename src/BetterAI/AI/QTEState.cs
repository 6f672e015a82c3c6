/*
 * Defines a quick-time-event state with a single transition, which leads to the Wander state once
 * the private complete flag is true. Act only runs the base transition check, and the start and
 * end hooks do nothing.
 */
using System;
using UnityEngine;

namespace AIHelpers
{
    public class AIQTEProperties
    {
        public bool UseQTE;
        public float distance = 5f;
        public float probability = 5f;
        public Vector3 RelativePosition = Vector3.forward;
    }

    public class AIQTEState : AIState
    {
        AIQTEProperties properties;
        public AIQTEState(BetterAI ai, AIQTEProperties properties) : base (ai)
        {
            this.properties = properties;
        }

        public override AIStateType Type { get { return AIStateType.QTE; } }

        public override void InitTransitions()
        {
            // Without a Wander state the error is logged and no transition is added, so Act keeps
            // returning this state.
            int index = myAI.UsedStates.IndexOf(AIStateType.Wander);
            if (index < 0)
            {
                Debug.LogError(myAI.name + " has no wander or state, so he can not exist. QTE found the Error" );
                return;
            }
            var t = new AIStateTransition
            {
                Condition = () => complete,
                Destination = myAI.possibleStates[index]
            };
            transitions.Add(t);
        }

        private bool complete;

        public override void StateStart()
        {
            
        }


        public override AIState Act ()
        {
            return base.Act();
        }

        public override void StateEnd()
        {
        }

    }
}
