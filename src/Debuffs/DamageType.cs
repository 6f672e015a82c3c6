/*
 * Damage kinds taken by ApplyDamage and AddDamageMod on characters.
 */
namespace Debuffs
{
	public enum DamageType
	{
		NOTYPE,
		BIO,
		CHEMICAL,
		ELECTRIC,
		PHYSICAL,
		PSI,
		RADIATION,
		TERMAL
	}
}
