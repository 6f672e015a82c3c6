// Stands in for the Unity engine: ISerializationCallbackReceiver, hooks around the serializer's work.
namespace UnityEngine
{
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}
}
