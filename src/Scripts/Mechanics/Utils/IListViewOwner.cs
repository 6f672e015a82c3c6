using UnityEngine;

// What a UIListView hands its ticks and input to: the UIList that owns it.
public interface IListViewOwner
{
	bool Visible { get; }
	void Tick();
	void onScrollBarPressed(bool bPressed);
	void onDrag(GameObject draggedObject, Vector2 delta);
	void onPress(bool bPressed);
	void onScroll(float delta);
}
