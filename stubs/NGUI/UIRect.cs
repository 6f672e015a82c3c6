// Stands in for NGUI: UIRect, the base of widgets and panels.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public GameObject cachedGameObject => gameObject;

	public Transform cachedTransform => transform;

	public abstract float alpha { get; set; }
}
