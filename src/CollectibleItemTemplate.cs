/*
 * Generated collectibles get AlwaysStacks set to true; nothing else changes beyond the shared
 * overrides.
 */
using UnityEngine;

public class CollectibleItemTemplate : ItemTemplate
{
    public CollectibleItemTemplate()
    {

    }

    protected override void overrideItemParameters(Item generatedItem, Player player)
    {
        CollectibleItem item = (CollectibleItem)generatedItem;
        item.AlwaysStacks = true;
    }
}
