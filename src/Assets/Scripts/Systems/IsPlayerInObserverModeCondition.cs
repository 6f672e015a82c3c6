/*
 * A helper condition that holds while the player is in observer mode.
 */
namespace Helper
{
	public class IsPlayerInObserverModeCondition
		: Condition
	{
		public IsPlayerInObserverModeCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type){}
		protected override bool Evaluate ()
		{
			return FPSPlayer.IsObserverMode;
		}
	}
}
