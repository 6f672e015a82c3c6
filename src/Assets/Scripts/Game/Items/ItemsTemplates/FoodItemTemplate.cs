/*
 * Food template with no item-specific changes beyond the shared overrides.
 */
using UnityEngine;

public class FoodItemTemplate : ItemTemplate
{
    public FoodItemTemplate()
    {

    }

    protected override void overrideItemParameters(Item generatedItem, Player player)
    {

    }
}
