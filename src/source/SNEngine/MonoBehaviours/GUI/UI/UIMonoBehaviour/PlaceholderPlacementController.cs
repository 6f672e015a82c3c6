/*
 * Runs the on-screen controls for placing a construction placeholder by hand: cancel, confirm,
 * reset, rotate and snapping to nearby link points. Awake records the placeholder's starting pose
 * for Reset. While the object lives it also sets custom input and weapon hiding, and OnDestroy
 * undoes both. Each rotation, snap click or end of dragging runs snapPlaceholder, which gathers
 * nearby placeholders and construction blocks into snappingVariants and SnappaleObjectsSet, then
 * lets processSnapping choose the closest link pair. The placeholder moves onto that link and
 * moves back if validation rejects the spot, and LateUpdate enables Confirm only for a valid
 * position.
 */
using System.Collections.Generic;

using UnityEngine;

public class PlaceholderPlacementController : CachedMonoBehaviour
{
    public UISprite Shadow;

    public UICustomButton CancelPlacementButton;
    public UICustomButton ConfirmPlacementButton;
    public UICustomButton ResetPlaceholderPositionButton;
    public UICustomButton SnapButton;
    public UICustomButton RotateLeftButton;
    public UICustomButton RotateRightButton;

    /// <summary>
    /// Radius for candidate objects and for link pairs. snapPlaceholder doubles both, quadruples
    /// them for roofs, and keeps these values for fences.
    /// </summary>
    public float MaxObjectsSnappingDistance = 20.0f;
    public float MaxLinksDistance = 10.0f;

    private BoxCollider2D BoxCollision;

    /// <summary>
    /// Candidates from the last snap. processSnapping reads this list directly, so snapPlaceholder
    /// must fill it before calling it.
    /// </summary>
    private BetterList<SnappableObjectData> snappingVariants = new BetterList<SnappableObjectData>();

    /// <summary>
    /// GameObjects of the current snap candidates, public and static so it is shared by all
    /// instances. It is cleared on each snap, on reset, on destroy, and when no target is found for
    /// beams, roofs and walls.
    /// </summary>
    public static HashSet<GameObject> SnappaleObjectsSet = new HashSet<GameObject>();

    public static PlaceholderPlacementController Instance
    {
        get;
        private set;
    }


    public static void AddToScene()
    {
        Instance = UI.AddUIObject<PlaceholderPlacementController>(UICamera.list[0].CachedGameObject, "UI/Global/PlaceholderPlacementController");
    }
    
    public bool Visible
    {
        // Covers the shadow and every button except SnapButton, which Start hides.
        set
        {
            CancelPlacementButton.Visible = value;
            ConfirmPlacementButton.Visible = value;
            ResetPlaceholderPositionButton.Visible = value;
            RotateLeftButton.Visible = value;
            RotateRightButton.Visible = value;
            Shadow.Visible = value;
        }
    }


    private void Awake()
    {
        // Both globals stay set for the controller's lifetime and are reset in OnDestroy.
        UICamera.CustomInputIgnoredGameObject = CachedGameObject;
        WeaponBehavior.HideWeapon = true;

        Shadow.width = UIRoot.Root.activeWidth;
        Shadow.height = UIRoot.Root.activeHeight;
        BoxCollision = GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, Shadow.width, Shadow.height);

        UICamera.onScreenResize += onScreenResize;

        // Awake expects ManuallyPlacedPlaceholder to be set already; its pose here is what the
        // Reset button returns to.
        Transform trans = ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder.CachedTransform;

        ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidPosition = trans.position;
        ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidRotation = trans.localRotation.eulerAngles;
    }

    private void Start()
    {
        CancelPlacementButton.Text = "Cancel";
        ConfirmPlacementButton.Text = "Confirm";
        ResetPlaceholderPositionButton.Text = "Reset";
        SnapButton.Visible = false;
        
        CancelPlacementButton.onClickAction = onCancelPlacementButtonClick;
        ConfirmPlacementButton.onClickAction = onConfirmPlacementButtonClick;
        ResetPlaceholderPositionButton.onClickAction = onResetPlaceholderPositionButtonClick;
        SnapButton.onClickAction = onSnapButtonClick;
        RotateLeftButton.onClickAction = onRotateLeftButtonClick;
        RotateRightButton.onClickAction = onRotateRightButtonClick;

        // Confirm starts disabled; LateUpdate then tracks the placeholder's validity every frame.
        ConfirmPlacementButton.IsDisabled = true;
    }

    private void LateUpdate()
    {
        ConfirmPlacementButton.IsDisabled = !ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderPositionIsValid;
    }

    private void OnDestroy()
    {
        UICamera.CustomInputIgnoredGameObject = null;
        WeaponBehavior.HideWeapon = false;

        UICamera.onScreenResize -= onScreenResize;
        SnappaleObjectsSet.Clear();

        Instance = null;
    }

    public void OnDraggingStopped()
    {
        snapPlaceholder();
    }

    private void onCancelPlacementButtonClick(UICustomButton button)
    {
        // Cancel destroys the placeholder itself, while Confirm leaves it in place. Both end
        // dragging and destroy this controller, which triggers OnDestroy.
        Destroy(ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder.CachedGameObject);

        ConstructionPlaceholderTrigger.ResetDragging();

        Destroy(CachedGameObject);
    }

    private void onConfirmPlacementButtonClick(UICustomButton button)
    {
        ConstructionPlaceholderTrigger.ResetDragging();

        Destroy(CachedGameObject);
    }

    private void onSnapButtonClick(UICustomButton button)
    {
        snapPlaceholder();
    }

    private void onRotateLeftButtonClick(UICustomButton button)
    {
        Transform trans = ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder.CachedTransform;
        // Only the y angle changes, so the placeholder turns 90 degrees about the vertical axis
        // and then snaps again from the new orientation.
        Vector3 rot = trans.localRotation.eulerAngles;

        rot.y -= 90.0f;
        trans.localRotation = Quaternion.Euler(rot);

        snapPlaceholder();
    }

    private void onRotateRightButtonClick(UICustomButton button)
    {
        Transform trans = ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder.CachedTransform;
        Vector3 rot = trans.localRotation.eulerAngles;

        rot.y += 90.0f;
        trans.localRotation = Quaternion.Euler(rot);

        snapPlaceholder();
    }

    private void onResetPlaceholderPositionButtonClick(UICustomButton button)
    {
        // The recorded position is nullable, and without it the button does nothing. Candidates
        // are cleared before revalidating, so no earlier snap targets remain.
        if (ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidPosition != null)
        {
            Transform trans = ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder.CachedTransform;
            trans.position = ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidPosition.Value;
            trans.localRotation = Quaternion.Euler(ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidRotation);

            SnappaleObjectsSet.Clear();
            snappingVariants.Clear();
            ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder.ValidatePlacementPosition();
        }
    }

    private void snapPlaceholder()
    {
        float maxObjectsSnappingDistance = MaxObjectsSnappingDistance;
        float maxLinksDistance = MaxLinksDistance;
        float minLinkedObjectsDistance = ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder.MinLinkedObjectsDistance;
        ConstructionBlockItem.ConstructionTypes constructionType = ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderConstructionType;

        // With the defaults 20 and 10, a roof searches 80 and 40, a wall or beam 40 and 20, and a
        // fence 20 and 10.
        if (constructionType == ConstructionBlockItem.ConstructionTypes.ROOF)
        {
            maxObjectsSnappingDistance *= 4.0f;
            maxLinksDistance *= 4.0f;
        }
        else if (constructionType != ConstructionBlockItem.ConstructionTypes.FENCE)
        {
            maxObjectsSnappingDistance *= 2.0f;
            maxLinksDistance *= 2.0f;
        }

        // Squared limits let every check compare sqrMagnitude without a square root; a wall's 40
        // becomes 1600.
        float maxObjectsSnappingSquareDistance = maxObjectsSnappingDistance * maxObjectsSnappingDistance;
        float maxLinksSquareDistance = maxLinksDistance * maxLinksDistance;
        float minLinkedObjectsSquareDistance = minLinkedObjectsDistance * minLinkedObjectsDistance;

        ConstructionPlaceholderTrigger curPlaceholder = ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder;
        Vector3 curPosition = curPlaceholder.CachedTransform.position;

        SnappaleObjectsSet.Clear();
        snappingVariants.Clear();

        // Returning here leaves both candidate collections empty and skips validation.
        Transform curPlaceholderLinks = curPlaceholder.GetLinks(constructionType);

        if (curPlaceholderLinks == null)
        {
            return;
        }

        for (int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++)
        {
            ConstructionPlaceholderTrigger placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[i];
            Transform trans = placeholder.CachedTransform;
            Transform links = placeholder.GetLinks(constructionType);

            // Skips the moving placeholder itself, objects without links for this type, and
            // objects whose origin is out of range.
            if (placeholder == curPlaceholder || links == null || (curPosition - trans.position).sqrMagnitude > maxObjectsSnappingSquareDistance)
            {
                continue;
            }
            
            snappingVariants.Add(new SnappableObjectData(trans, links));
            SnappaleObjectsSet.Add(placeholder.CachedGameObject);
        }

        HashSet<ConstructionBlock> constructionBlocks = null;

        // Beams snap to foundations, roofs and walls snap to beams, and other types snap to blocks
        // of their own type.
        switch (constructionType)
        {
            case ConstructionBlockItem.ConstructionTypes.BEAM:
                constructionBlocks = ConstructionBlock.GetBlocks(ConstructionBlockItem.ConstructionTypes.FOUNDATION);
                break;

            case ConstructionBlockItem.ConstructionTypes.ROOF:
            case ConstructionBlockItem.ConstructionTypes.WALL:
                constructionBlocks = ConstructionBlock.GetBlocks(ConstructionBlockItem.ConstructionTypes.BEAM);
                break;

            default:
                constructionBlocks = ConstructionBlock.GetBlocks(constructionType);
                break;
        }

        if (constructionBlocks != null)
        {
            foreach (ConstructionBlock block in constructionBlocks)
            {
                Transform trans = block.CachedTransform;
                Transform links = block.GetLinks(constructionType);

                if (links == null || (curPosition - trans.position).sqrMagnitude > maxObjectsSnappingSquareDistance)
                {
                    continue;
                }

                snappingVariants.Add(new SnappableObjectData(trans, links));
                SnappaleObjectsSet.Add(block.CachedGameObject);
            }
        }

        Transform nearestLink = null;
        Transform curPlaceholderLink = null;
        // These are passed by ref so processSnapping keeps the best pair across all candidates.
        float nearestLinkSquareDistance = 0.0f;

        for (int i = 0; i < snappingVariants.Count; i++)
        {
            processSnapping(curPlaceholderLinks, snappingVariants[i].Links, maxLinksSquareDistance, minLinkedObjectsSquareDistance, ref nearestLink, ref curPlaceholderLink, ref nearestLinkSquareDistance);
        }

        if (nearestLink != null)
        {
            // Moves the placeholder so its chosen link lands on the target link. The link's local
            // position, turned by the link's world rotation, is used as its offset from the
            // placeholder's origin.
            curPlaceholder.CachedTransform.position = nearestLink.position - (curPlaceholderLink.rotation * curPlaceholderLink.localPosition);
        }
        else
        {
            // Without a snap, beams, roofs and walls drop their candidate set, while other types
            // keep it.
            if (constructionType == ConstructionBlockItem.ConstructionTypes.BEAM || constructionType == ConstructionBlockItem.ConstructionTypes.ROOF ||
                constructionType == ConstructionBlockItem.ConstructionTypes.WALL)
            {
                SnappaleObjectsSet.Clear();
            }
        }
        curPlaceholder.ValidatePlacementPosition();

        // If the snapped spot fails validation, the position from before this snap is restored and
        // validated again with empty candidates; the rotation is not restored.
        if (!ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderPositionIsValid)
        {
            curPlaceholder.CachedTransform.position = curPosition;

            SnappaleObjectsSet.Clear();
            snappingVariants.Clear();
            curPlaceholder.ValidatePlacementPosition();
        }
    }

    /// <summary>
    /// Compares every link child of the current placeholder with every link child of one candidate.
    /// It updates the by-ref best pair when a nearer acceptable match is found;
    /// nearestLinkSquareDistance only counts once nearestLink is set.
    /// </summary>
    private void processSnapping(Transform curLinks, Transform links, float maxLinksSquareDistance, float minLinkedObjectsSquareDistance, 
        ref Transform nearestLink, ref Transform curPlaceholderLink, ref float nearestLinkSquareDistance)
    {
        Transform curLink = null;
        Transform link = null;
        Vector3 position = Vector3.zero;
        Vector3 linkedObjordinatesPos = Vector3.zero;
        float distance = 0.0f;
        float linkedObjordinatesSquareDistance = 0.0f;

        // Roofs and walls use vertical placing: only the first current link acts as anchor, and a
        // match also needs a second contact.
        bool processVerticalPlacing = ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderConstructionType == ConstructionBlockItem.ConstructionTypes.ROOF
                                     || ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderConstructionType == ConstructionBlockItem.ConstructionTypes.WALL;

        for (int i = 0; i < curLinks.childCount; i++)
        {
            curLink = curLinks.GetChild(i);

            for (int k = 0; k < links.childCount; k++)
            {
                link = links.GetChild(k);

                position = link.position;
                position.y = curLink.position.y; // Check links free of y coordinate
                // The distance is therefore horizontal: curLink at (0,5,0) and link at (3,0,4)
                // give 9 + 16 = 25.
                distance = (curLink.position - position).sqrMagnitude;
                linkedObjordinatesSquareDistance = 0.0f;

                if (distance <= maxLinksSquareDistance)
                {
                    // A strictly smaller distance is required, so on a tie the first pair found
                    // stays.
                    if (nearestLink == null || nearestLinkSquareDistance > distance)
                    {
                        // Where the placeholder's origin would sit if curLink were snapped onto
                        // link.
                        linkedObjordinatesPos = link.position - (curLink.rotation * curLink.localPosition);

                        bool isTooClose = false;

                        // A match is dropped if that origin falls within MinLinkedObjectsDistance
                        // of any candidate's origin, measured in full 3D.
                        for (int l = 0; l < snappingVariants.size; l++)
                        {
                            linkedObjordinatesSquareDistance = (snappingVariants[l].Trans.position - linkedObjordinatesPos).sqrMagnitude;

                            if (linkedObjordinatesSquareDistance <= minLinkedObjectsSquareDistance) // Check if placeholder's position is too close to static predefined objects placeholder
                            {
                                isTooClose = true;
                                break;
                            }
                        }

                        if (isTooClose)
                        {
                            continue;
                        }

                        /* Special rules. Placeholder that wants to be placed should have minimum two points where connects to other 
                         if vertical placing is processing */ 
                        if (processVerticalPlacing)
                        {
                            bool skipping = false;

                            // Looks for a second contact: a later link of the current placeholder
                            // that, snapped to some candidate link, would give nearly the same
                            // origin, within the minimum linked distance.
                            for (int l = i + 1; l < curLinks.childCount; l++)
                            {
                                Transform placeholder = curLinks.GetChild(l);
                                
                                for (int j = 0; j < snappingVariants.Count; j++)
                                {
                                    Transform otherLinks = snappingVariants[j].Links;
                                    
                                    for (int n = 0; n < otherLinks.childCount; n++)
                                    {
                                        Transform otherLink = otherLinks.GetChild(n);

                                        position = otherLink.position;
                                        position.y = placeholder.position.y;

                                        // position copies otherLink with only y changed, so this
                                        // is just the vertical gap squared; heights 3 and 1 give
                                        // 4.
                                        float otherLinkDistance = (otherLink.position - position).sqrMagnitude;
                                        linkedObjordinatesSquareDistance = 0.0f;

                                        if (otherLinkDistance <= maxLinksSquareDistance)
                                        {
                                            Vector3 placeholderPosition = otherLink.position - (placeholder.rotation * placeholder.localPosition);

                                            linkedObjordinatesSquareDistance = (linkedObjordinatesPos - placeholderPosition).sqrMagnitude;

                                            if (linkedObjordinatesSquareDistance <= minLinkedObjectsSquareDistance)
                                            {
                                                // Here skipping set to true means a second contact
                                                // was found. The break leaves only the innermost
                                                // loop.
                                                skipping = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            // Without a second contact the match is rejected.
                            if (!skipping)
                            {
                                continue;
                            }
                        }

                        nearestLink = link;
                        curPlaceholderLink = curLink;
                        nearestLinkSquareDistance = distance;
                    }
                }
            }

            // For vertical placing the outer loop stops after link 0, so that link is the only
            // anchor and later links serve only as second contacts.
            if (processVerticalPlacing)
            {
                break;
            }
        }
    }

    private void onScreenResize()
    {
        Shadow.width = UIRoot.Root.activeWidth;
        Shadow.height = UIRoot.Root.activeHeight;
        // Keeps the shadow and its collider matching the new screen size, then refreshes the
        // colliders under this object.
        BoxCollision = GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, Shadow.width, Shadow.height);
        UI.ForceUpdateBoxColliders(CachedGameObject);
    }
}
