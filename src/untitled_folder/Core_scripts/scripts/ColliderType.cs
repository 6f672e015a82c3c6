// The byte that BaseTrigger.Save writes for each collider.
public enum ColliderType
{
    Box = 1,
    Sphere = 2,
    Capsule = 3
}
