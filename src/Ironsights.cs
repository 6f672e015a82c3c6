using UnityEngine;

/// <summary>
/// The sights of the weapon in the player's hands: how they zoom (zoomMode), whether the weapon is being reloaded
/// (set by the WeaponBehavior in use), and the weapons' sway from side to side while the player walks (HorizontalBob,
/// on the weapons holder).
/// </summary>
public class Ironsights : MonoBehaviour
{
	public enum zoomType
	{
		both,
		hold,
		toggle
	}

	public zoomType zoomMode = zoomType.both;
	public float BobAmount = 0.02f;
	public float BobSpeed = 9.0f;

	[HideInInspector] public bool reloading;

	public Bob HorizontalBob { get; private set; }

	private void Start()
	{
		// Requires an FPSPlayer on this object. The sway is applied to its weaponObj, not to this
		// object.
		HorizontalBob = GetComponent<FPSPlayer>().weaponObj.AddComponent<Bob>();
		HorizontalBob.Owner = this;
	}

	public class Bob : MonoBehaviour
	{
		[System.NonSerialized] public Ironsights Owner;
		private float phase;

		private void Update()
		{
			FPSRigidBodyWalker walker = FPSPlayer.Instance.FPSWalkerComponent;
			// Diagonal input is capped so walking at an angle bobs no faster than straight. For
			// example, inputX 1 and inputY 1 give 2, clamped to 1. With no input the phase freezes
			// and the sway goes to 0.
			float pace = Mathf.Clamp01(Mathf.Abs(walker.inputX) + Mathf.Abs(walker.inputY));
			phase += Time.deltaTime * Owner.BobSpeed * pace;
			Vector3 position = transform.localPosition;
			// Only x is overwritten, so any y and z offsets set elsewhere on the weapons holder
			// are kept.
			position.x = Mathf.Sin(phase) * Owner.BobAmount * pace;
			transform.localPosition = position;
		}
	}
}
