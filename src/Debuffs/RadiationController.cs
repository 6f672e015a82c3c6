/*
 * Raises the player's radiation level over time once radiation is active. From RadiationStartDay
 * on, Update checks at most every QuestRecheckPeriod seconds whether it can start. It starts if
 * RequiredQuestId is negative or that quest is taken or completed. Once active it stays active,
 * and OnActivated fires a single time. While active, each frame adds the RadiationPerSecond curve
 * at the current hour times the player's RadiationMult times deltaTime, and the level is clamped
 * to 0..MaxRadiation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Debuffs {
	public class RadiationBlackoutParameters {
		
	}
	
	public class RadiationController : MonoBehaviour {

		/// <summary>
		/// The first instance to call Initiate becomes the static controller; later ones do not
		/// replace it.
		/// </summary>
		private static RadiationController _Controller;
		public static RadiationController Contoroller { get { return _Controller; }}

		public Action OnActivated;

		public float MaxRadiation = 1000;

		[HideInInspector][SerializeField]
		public List<float> RadiationChangePlaces = new List<float>();
		
		[HideInInspector][SerializeField]
		public List<AllDebuffParameters> RadiationDebuffs = new List<AllDebuffParameters>();
		
		[HideInInspector][SerializeField]
		public List<RadiationBlackoutParameters> RadiationBlackouts = new List<RadiationBlackoutParameters>();

		[HideInInspector][SerializeField]
		public int RequiredQuestId = -1;
		
		/// <summary>
		/// Keyed by hour of day, 0 to 24; zero all day by default.
		/// </summary>
		public AnimationCurve RadiationPerSecond = new AnimationCurve(new Keyframe(0,0),new Keyframe(24,0));
		
		public float QuestRecheckPeriod = 5;

		public float CurrentRadiation {
			get { return GameClient.player.PlayerData.RadiationLevel; }
			set {
				if (FPSPlayer.Instance != null) {
					// Clamp example with MaxRadiation 1000: 1012 is stored as 1000 and -5 as 0.
					// Nothing is stored while there is no FPSPlayer instance.
					GameClient.player.PlayerData.RadiationLevel = Mathf.Max(Mathf.Min(value, MaxRadiation), 0);
				}
			}
		}
		
		[SerializeField][HideInInspector]
		public int RadiationStates;
		
		public int RadiationStartDay;

		private bool questIsDone;
		
		private bool isActive;

		public bool IsActive { get { return isActive; } }
		
		private float nextQuestRecheck;
		
		public void Initiate() {
			if (_Controller == null) {
				_Controller = this;
			}
		}
		
		public void Awake() {
			Initiate();
			// The check is due at once, so the first Update can already activate.
			nextQuestRecheck = Time.time;
		}
		
		public void Update() {
			if (!isActive && GameClient.player.PlayerData.Day >= RadiationStartDay && Time.time >= nextQuestRecheck) {
				isActive = RequiredQuestId < 0 || GameClient.player.PlayerData.IsQuestTakenOrCompleted(RequiredQuestId);
				if (isActive && OnActivated != null) OnActivated();
				nextQuestRecheck = Time.time + QuestRecheckPeriod;
			}
			if (isActive) {
				// Example: curMinutes 720 gives hour 12; a curve value of 2, RadiationMult 1.5 and
				// deltaTime 0.02 add 0.06.
				CurrentRadiation += RadiationPerSecond.Evaluate(DayController.S.curMinutes / 60f) * GameClient.player.PlayerData.RadiationMult * Time.deltaTime;
			}
		}
	}
}
