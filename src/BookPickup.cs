/*
 * World pickup for a book, with extra steps for books that belong to a series. Before storing, a
 * series book takes the next part index the player does not know yet; if that index is not valid
 * for the series, the pickup is removed and nothing is added. After a successful add it plays the
 * pickup sound, records the part, shows either the item window or a HUD message, and then removes
 * itself.
 */
using UnityEngine;

public class BookPickup : PickupObject 
{
    public AudioClip fullSound;

    [HideInInspector]
    [SerializeField]
    private BookItem ItemDescriptor = ItemsFactory.CreateItem<BookItem>();

    protected override void Awake()
    {
        base.Awake();
        // Set in Awake, so the serialized descriptor is tagged as a book before any pickup
        // happens.
        ItemDescriptor.Type = Item.Types.BOOK;
    }

    public override Item GetItemData()
    {
        return ItemDescriptor;
    }

    public override void SetItemData(Item item)
    {
        ItemDescriptor = (BookItem) item;
    }

    public override void PickUpItem()
    {
        if (ItemDescriptor.IsPartOfSeries)
        {
            int nextIndex = GameClient.player.PlayerData.GetNextKnownBookPart(ItemDescriptor.ID);
            // An index outside the series range means every part of this book is already known to
            // the player.
            if (!BookItem.IsValidSeriesPartIndex(ItemDescriptor.ID, nextIndex))
            {
                Dispose(); // Remove an existing book if we already have it with latest part
                return;
            }
            else
            {
                ItemDescriptor.CurrentSeriesIndex = nextIndex;
            }
        } 
        ItemsStorage.AdditionStatus additionStatus = onItemPickup(ItemDescriptor.Amount);
        if (additionStatus == ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
        {
            if (fullSound)
            {
                AudioSource.PlayClipAtPoint(fullSound, CachedTransform.position, 0.75F);
            }
        }
        else
        {
            if (FPSPlayer.Instance != null)
            {
                FPSPlayer.Instance.PlayItemPickupSound(CachedTransform.position); 
            }   
            if (ItemDescriptor.IsPartOfSeries)
            {
                // The part is recorded only after the add succeeded, so with a full inventory the
                // part stays unknown and the book can be taken later.
                GameClient.player.PlayerData.SetLastKnownBookPart(ItemDescriptor.ID, ItemDescriptor.CurrentSeriesIndex);
            }
            if (ItemDescriptor.IsForced)
            {
                UI.ShowItemInformationWindow(ItemDescriptor);
            }
            else
            {
                if (HUD.Instance != null)
                {
                    HUD.Instance.RegisterItemMessage(ItemDescriptor);
                }
            }
            Dispose();
        }
    }
}
