/*
 * Drink template with no changes beyond the shared base overrides.
 */
using UnityEngine;

public class DrinkItemTemplate : ItemTemplate
{
    public DrinkItemTemplate()
    {

    }

    protected override void overrideItemParameters(Item generatedItem, Player player)
    {

    }
}
