/*
 * Money pickup that carries no item: taking it adds amount in CurrencyType to the player's money
 * and then removes the object, with no storage check.
 */
using UnityEngine;

public class GoldPickup : PickupObject {

    public Item.CurrencyTypes CurrencyType;

	public int amount = 500;

    public override Item GetItemData()
    {
        //gold doesn't requried item data
        return null;
    }  
    public override void SetItemData(Item item)
    {
    }

	public override void PickUpItem()
	{
        GameClient.player.PlayerData.AddMoney(CurrencyType, amount);
        Dispose();
	}

}
