/// <summary>
/// Two mob families; ANIMAL is 0, the default of an unset value.
/// </summary>
public enum MobFamilyTypes
{
    ANIMAL,
    ZOMBIE
}
