/*
 * Holds the distances for a mob's attack state, with squared forms for comparing against squared
 * distances. While UseAdditionalDistance is set, the three attack ranges grow by
 * AdditionalDistance, but StateRange does not.
 */
using UnityEngine;
using System;

namespace AIHelpers
{
	[Serializable]
	public class AIAttackingProperties
	{
		public float AttackRange = 2.0f;
		public float StopAttackRange = 2.5f;
		public float MovingAttackRange = 4.0f;
		public float StateRange = 15.0f;
		// Added to the attack ranges while the target does not face the mob
		public float AdditionalDistance = 0.5f;

		[NonSerialized]
		public bool UseAdditionalDistance;

		/// <summary>
		/// With AttackRange 2 and AdditionalDistance 0.5 in use, this gives 2.5 squared, 6.25; with
		/// it off, 4.
		/// </summary>
		public float SqrAttackRange { get { return sqr(AttackRange + extra); }}
		public float SqrStopAttackRange { get { return sqr(StopAttackRange + extra); }}
		public float SqrMovingAttackRange { get { return sqr(MovingAttackRange + extra); }}
		public float SqrStateRange { get { return sqr(StateRange); }}

		public float Acceleration = 4.0f;
		public float MovementSpeed = 2.0f;
		public int AnimationsAmount = 1;
		public bool HasMoveAttack;
		public float MovingAttackProbability = 50.0f;
		public float AttackChangeProbability = 0.0f;
		public float AttackChangeRefreshTime = 1.0f;

		float extra { get { return UseAdditionalDistance ? AdditionalDistance : 0.0f; }}

		static float sqr(float value) { return value * value; }
	}
}
