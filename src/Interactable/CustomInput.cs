using UnityEngine;

// The mouse as the world sees it: a press or a hold over an NGUI widget belongs to the UI (UICamera counts its
// CustomInputIgnoredGameObject, the placement screen's backdrop, as no widget). A release always comes through, so a drag ends.
public static class CustomInput
{
	public static int touchCount
	{
		get { return Input.touchCount; }
	}

	public static Vector3 mousePosition
	{
		get { return Input.mousePosition; }
	}

	public static bool GetMouseButtonDown(int button)
	{
		return Input.GetMouseButtonDown(button) && isOverWorld;
	}

	public static bool GetMouseButton(int button)
	{
		return Input.GetMouseButton(button) && isOverWorld;
	}

	public static bool GetMouseButtonUp(int button)
	{
		return Input.GetMouseButtonUp(button);
	}

	private static bool isOverWorld
	{
		get { return UICamera.hoveredObject == null; }
	}
}
