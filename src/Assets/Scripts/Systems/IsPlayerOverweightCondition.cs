/*
 * A helper condition that holds when the inventory's weight exceeds the player's strength times
 * 1000.
 */
namespace Helper
{
	public class IsPlayerOverweightCondition
		: Condition
	{
		public IsPlayerOverweightCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type){}
		protected override bool Evaluate ()
		{
			return GameClient.player.Inventory.CurrentWeight > GameClient.player.PlayerData.StrengthValue * 1000.0f;
		}
	}
}
