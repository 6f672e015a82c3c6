// Stands in for the Unity engine: HideFlags, how an object shows in the editor and whether it is saved.
namespace UnityEngine
{
	public enum HideFlags
	{
		HideAndDontSave = 61
	}
}
