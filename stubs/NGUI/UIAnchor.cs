// Stands in for NGUI: UIAnchor, which keeps an object at a side of the screen.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	// The game's addition: anchor at once rather than on Start. Nothing is drawn here, so the
	// anchor keeps its object where the view placed it.
	public void ForceStart()
	{
	}
}
