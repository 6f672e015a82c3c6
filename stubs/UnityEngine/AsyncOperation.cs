// Stands in for the Unity engine: AsyncOperation, a background job (a scene load) that finishes later.
namespace UnityEngine
{
	public class AsyncOperation
	{
		public bool isDone { get; internal set; }
	}
}
