// Stands in for NGUI: NGUITools, the helpers for building the interface.
using UnityEngine;

public static class NGUITools
{
	// Instantiates a prefab as a child of the parent, at the parent's origin and in its layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static bool GetActive(Behaviour mb) => mb != null && mb.enabled && mb.gameObject.activeInHierarchy;

	// Plays a clip where the audio listener is.
	public static void PlaySound(AudioClip clip, float volume = 1f)
	{
		AudioListener listener = Object.FindObjectOfType<AudioListener>();
		if (clip == null || listener == null) return;
		AudioSource source = listener.GetComponent<AudioSource>();
		if (source == null) source = listener.gameObject.AddComponent<AudioSource>();
		source.PlayOneShot(clip, volume);
	}

	// Fits the collider around the widgets of its object and children.
	public static void UpdateWidgetCollider(BoxCollider2D box, bool considerInactive)
	{
		Transform root = box.transform;
		Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
		Vector2 max = new Vector2(float.MinValue, float.MinValue);
		foreach (UIWidget w in box.GetComponentsInChildren<UIWidget>(considerInactive))
		{
			float left = w.pivot == UIWidget.Pivot.Left ? 0f : w.pivot == UIWidget.Pivot.Right ? -w.width : -w.width * 0.5f;
			for (int i = 0; i < 4; ++i)
			{
				Vector3 corner = new Vector3(left + (i & 1) * w.width, ((i >> 1) - 0.5f) * w.height, 0f);
				Vector3 p = root.InverseTransformPoint(w.cachedTransform.TransformPoint(corner));
				min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
				max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
			}
		}
		if (min.x > max.x) return;
		box.center = (min + max) * 0.5f;
		box.size = max - min;
	}
}
