using UnityEngine;

/// <summary>
/// Receives the input events that UICamera sends to the object it is registered for.
/// </summary>
public interface IEventsListener
{
	bool IsInputBlocked { get; }

	IEventsListener DragAndDropEventsListener { get; }

	void onPress(bool bPressed);

	void onClick();

	void onDrag(GameObject draggedObject, Vector2 delta);

	void onDrop(GameObject draggedObject);

	void onPressUpWhenBlocked();
}
