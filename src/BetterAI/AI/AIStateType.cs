/// <summary>
/// Ten AI states, Wander through QTE, valued 0 to 9 in declared order.
/// </summary>
public enum AIStateType
{
	Wander,
	Search,
	MeleeAttack,
	RangedAttack,
	Unrest,
	Kite,
	Nightmare,
	Flying,
	Holder,
	QTE
}
