/*
 * Four values naming where a debuff comes from, numbered 0 to 3.
 */
namespace Debuffs
{
    public enum DebuffSource
    {
        INDEPENDENT,
        POTION,
        ARTIFACT,
        GAMEOBJECT
    }
}
