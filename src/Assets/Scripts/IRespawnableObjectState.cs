/// <summary>
/// The state a respawnable object keeps while it is moved to the cache.
/// </summary>
public interface IRespawnableObjectState
{
}
