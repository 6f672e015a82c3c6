// Stands in for Tasharen Water: the scene's water, whose renderer's material the game sets; it draws nothing.
using UnityEngine;

public class TasharenWater : MonoBehaviour
{
	// The scene's water, while a scene holds one.
	public static TasharenWater Instance;

	public Renderer mRen { get; private set; }

	void Awake()
	{
		Instance = this;
		mRen = GetComponent<Renderer>();
	}

	void OnDestroy()
	{
		if (Instance == this) Instance = null;
	}
}
