/*
 * Keeps every item configurator of a UIListView in order but owns only enough pooled controls to
 * cover the clip region plus one extra line, and rebinds those controls to items as the scroll
 * position changes. The scroll position is a pixel offset along the scroll axis. synchronizeList
 * turns it into a first item index and pixel offsets, keeps controls already bound to items still
 * in view, and hands spare controls to newly shown items. Drag, wheel, button and scroll-bar input
 * either call SetScrollPos directly or start an interpolation that Tick must advance every frame.
 * Insert, Remove and Clear recompute the scroll limits before resynchronizing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIList<Control, ItemConfigurator> : IList, IListViewOwner
    where Control : UIControl
    where ItemConfigurator : UIListItemConfigurator<Control>
{

	public delegate bool ListIterator(ItemConfigurator item);

	/// <summary>
	/// One layout slot per pooled control, rebuilt by Reinitialize. The first pass of
	/// synchronizeList fills CurrentControl and the second pass sets Configurator.
	/// </summary>
	internal sealed class ControlData
	{
		public Control CurrentControl;
		public ItemConfigurator Configurator;

		public ControlData(Control control)
		{
			CurrentControl = control;
		}
	}

	// view
	private UIListView m_View;
    public UIListView View { get { return m_View; } }

	// controls
	private BetterList<ItemConfigurator> m_ItemsList = new BetterList<ItemConfigurator>();
	private BetterList<ItemConfigurator> m_VisibleItemsList = new BetterList<ItemConfigurator>();
	private BetterList<Control> m_ControlsList = new BetterList<Control>();
    /// <summary>
    /// Slot table with the same length and order as m_ControlsList. Slot i shows the i-th grid
    /// position walked by synchronizeList.
    /// </summary>
    private ControlData[] m_IndicesData;

	// items data
    private HashSet<Control> m_SpareControls = new HashSet<Control>();
    /// <summary>
    /// Keyed by UniqueID. Insert uses it to reject a second item with the same ID, and GetItemByID
    /// reads it.
    /// </summary>
    private Dictionary<object, ItemConfigurator> m_ItemsMap = new Dictionary<object, ItemConfigurator>();
    /// <summary>
    /// Item-to-control bindings from the last synchronization, with m_VisibleControlsMap holding
    /// the reverse. Every change updates both maps so that a control is bound to at most one item.
    /// </summary>
    private Dictionary<ItemConfigurator, Control> m_VisibleItemsMap = new Dictionary<ItemConfigurator, Control>();
    private Dictionary<Control, ItemConfigurator> m_VisibleControlsMap = new Dictionary<Control, ItemConfigurator>();
    public BetterList<ItemConfigurator> VisibleItemsList { get { return m_VisibleItemsList; } }
    public BetterList<Control> ControlsList { get { return m_ControlsList; } }

	// scrolling and animations
	private CustomInterpolator m_ScrollingInterpolator;
	private CustomInterpolator m_ScrollBarInterpolator;
	/// <summary>
	/// Pixel offset along the scroll axis, normally from 0 to m_MaxScrollPos. With the spring
	/// effect, drags and interpolation may push it past either end by up to m_ScrollingOffset.
	/// </summary>
	private float m_ScrollPos;
	private float m_MaxScrollPos;
	private float m_SavedScrollPos;
	/// <summary>
	/// Snap step in pixels: the item size along the scroll axis times the view's
	/// ScrollingAccelerationMultiplier. Button, wheel and release scrolling land on multiples of
	/// it.
	/// </summary>
	private float m_ScrollingOffset;
	/// <summary>
	/// Drag distance since the last change of direction. onPress(false) reads it to choose the snap
	/// direction and then resets it to 0.
	/// </summary>
	private float m_CumulativeDragDelta;
	/// <summary>
	/// When true, a visible control whose center lies less than half an item inside the clip region
	/// gets IsInputBlocked.
	/// </summary>
	public bool BlockPartiallyVisibleItems = true;
	private float m_DefaultScrollingInterpolationDuration;

    // display
    private Vector2 m_ItemSize = Vector2.zero;
    private Vector2 m_HalfItemSize = Vector2.zero;
    /// <summary>
    /// Items that fit along the scroll axis, rounded up here and rounded down in the next field.
    /// The two differ when the clip edge cuts the last item.
    /// </summary>
    private int m_ColumnsPerRow;
    private int m_FullyVisibleColumnsPerRow;
    /// <summary>
    /// In vertical mode this is the number of lines. In horizontal mode it is the number of items
    /// per row block, and row r starts at item r times this value.
    /// </summary>
    private int m_RowItemIndexMultiplier;

    // state flags
    private bool m_bLock;
    private bool m_bPressed;
    /// <summary>
    /// onDrag requires this flag. Only the IsLocked setter changes it, always to the opposite of
    /// the lock.
    /// </summary>
    private bool m_bAllowScrolling;
    private bool m_bUpdateScrollBar;
    /// <summary>
    /// While true, updateScrollBar keeps the bar fully opaque. onPress sets it when a press arrives
    /// while the bar is fully opaque and fading.
    /// </summary>
    private bool m_bForceScrollBarVisibility = true;
    /// <summary>
    /// Remembers the last interpolation flag so that SetScrollPos resynchronizes when it flips,
    /// which recomputes input blocking.
    /// </summary>
    private bool m_bWasInterpolating;
    private bool m_bVisible = true;
    /// <summary>
    /// While the scroll bar is held, Tick maps the bar value straight to the scroll position.
    /// </summary>
    private bool m_bSliderControl;

    // public
    public bool Visible
    {
        get { return m_bVisible; }
        // Buttons and bar are updated before the loop because both read Visible. The currently
        // shown items then get their controls toggled directly.
        set
        {
            if (m_bVisible != value)
            {
                m_bVisible = value;
                updateScrollButtons();
                updateScrollBar();

                // force update of visibility for some delayed items
                for (int index = 0, cnt = m_VisibleItemsList.size; index < cnt; ++index)
                {
                    var controlConfigurator = m_VisibleItemsList.buffer[index];
                    var control = controlConfigurator.CachedControl; // in theory we should not call for it but let it be
                    control.Visible = m_bVisible;
                }

                m_View.Visible = value;
            }
        }
    }
    public bool IsLocked
    {
        get { return m_bLock; }
        set
        {
            if (m_bLock != value)
            {
                m_bLock = value;
                m_bAllowScrolling = !m_bLock;
                // synchronizeList returns early while locked, so unlocking resynchronizes to show
                // changes made in the meantime.
                if (!m_bLock)
                {
                    synchronizeList();
                }
            }
        }
    }
    public bool IsScrolling
    {
        get
        {
			if (m_ScrollingInterpolator.IsActive)
            {
                return true;
            }

            if (m_bPressed)
            {
                // If the last line is partly clipped, only one line is counted, otherwise all
                // Rows. For example, with 3 fully visible per line, Rows 2 and no partial line, 7
                // items make a press count as scrolling and 6 do not.
                int rows = m_ColumnsPerRow != m_FullyVisibleColumnsPerRow ? 1 : m_View.Rows;
                bool bCanScroll = m_ItemsList.size > m_FullyVisibleColumnsPerRow*rows;
                if (bCanScroll)
                {
                    return true;
                }
            }

            return false;
        }
    }
    public bool IsScrollingBlocked { get; set; }
    public int ItemsCount { get { return m_ItemsList.size; } }
    /// <summary>
    /// Returns null for an out-of-range index instead of throwing.
    /// </summary>
    public ItemConfigurator this[int index] { get { return index >= 0 && index < m_ItemsList.size ? m_ItemsList.buffer[index] : null; } }
    public float ItemWidth { get { return m_ItemSize.x; } }
    public float ItemHeight { get { return m_ItemSize.y; } }

	// private methods
	private int GetNeededControlsCount()
    {
        // One extra line beyond the rounded-up count lets a half-scrolled line show at both ends.
        // With a 350 px clip, 100 px items and Rows 2, this gives (4 + 1) * 2 = 10 controls.
        return (m_ColumnsPerRow + 1) * m_View.Rows;
    }
    private void prepareListItem(Control control)
    {
        // Each UITexture in the control gets its own copy of the material at the same index in
        // ItemMaterials, so the control must not have more textures than there are entries.
        if (View.ItemMaterials.Length > 0)
        {
            UITexture[] textures = control.GetComponentsInChildren<UITexture>();
            for (int i = 0; i < textures.Length; ++i)
            {
                textures[i].material = new Material(View.ItemMaterials[i]);
            }
        }
        control.Visible = false;
        m_ControlsList.Add(control);
    }
	private void synchronizeList(bool bScroll = false)
    {
        // Nothing is rebound while locked or hidden.
        if (IsLocked || !Visible)
        {
            return;
        }
				
        float itemSize = m_View.VerticalMode ? m_ItemSize.y : m_ItemSize.x;
        // Example (horizontal, 100 px items, m_ScrollPos 250): position 2.5, rowStep 2, column
        // offset 50 - 50 = 0, so the first slot shows item 2 at x 0.
        float position = m_ScrollPos / itemSize;
        float positionFloor = Mathf.Floor(position);
		// Example (vertical, 100 px items, Rows 3, m_ScrollPos 270): position 2.7, columnStep 1,
		// rowStep 2 * 3 = 6, row offset -50 + 70 = 20.
		int columnStep = m_View.VerticalMode ? Mathf.RoundToInt(position - positionFloor) : 0;
        int rowStep = Mathf.RoundToInt(positionFloor);
        if (m_View.VerticalMode)
        {
            rowStep *= m_View.Rows;
        }
        float additionalColumnDisplayOffset = m_View.VerticalMode
                                              ? m_HalfItemSize.x
                                              : m_HalfItemSize.x - Mathf.Floor(m_ItemSize.x * (position - positionFloor));
        float additionalRowDisplayOffset = m_View.VerticalMode
                                               ? -m_HalfItemSize.y + Mathf.Floor(m_ItemSize.y * (position - positionFloor))
                                               : -m_HalfItemSize.y;

        float localizeXPos = additionalColumnDisplayOffset;
        float localizeYPos = additionalRowDisplayOffset;
        
        // Every pooled control starts out spare. Pass 0 removes the controls that keep their item.
        m_SpareControls.Clear();
        
        for (int i = 0; i < m_ControlsList.size; ++i)
        {
            m_SpareControls.Add(m_ControlsList.buffer[i]);
        }
        
        m_VisibleItemsList.Clear();
		// Pass 0 lets every slot claim the control its item already has before pass 1 hands out
		// spares. This way no earlier slot can take a control from an item that stays in view.
		for (int j = 0; j < 2; j++)
        {
        	int columnIndex = 0;
            int rowIndex = 0;
            int itemIndex = rowStep;
            int startItemIndex = rowStep > 0 ? rowStep : 0;
            int lastItemIndex = m_ItemsList.size - 1;
            // Horizontal mode with two rows stores each row as a block of m_RowItemIndexMultiplier
            // items, so the first line ends at the end of the first block.
            if (!m_View.VerticalMode && m_View.Rows == 2)
            {
                lastItemIndex = m_RowItemIndexMultiplier - 1;
            }
            int endItemIndex = m_View.VerticalMode
                               ? Math.Min(m_View.Rows - 1 + rowStep, m_ItemsList.size - 1)
                               : Math.Min(m_ColumnsPerRow + rowStep, lastItemIndex);
            for (int i = 0; i < m_ControlsList.size; ++i, ++itemIndex)
            {
                // A slot whose index falls outside the current line's range gets null, and its
                // control is hidden in pass 1.
                ItemConfigurator nextData = itemIndex >= startItemIndex && itemIndex <= endItemIndex ? m_ItemsList.buffer[itemIndex] : null;

                ControlData controlData = m_IndicesData[i];

                if (j == 0)
                {
                    // match items
                    Control control;
                    if (nextData != null && m_VisibleItemsMap.TryGetValue(nextData, out control))
                    {
                        controlData.CurrentControl = control;
                        m_SpareControls.Remove(control);
                    }
                    else
                    {
                        controlData.CurrentControl = null;
                    }
                }
                else
                {
                    // set positions
                    bool isInputBlocked = false;
                    if (m_View.VerticalMode)
                    {
                        // The test is on the control's center: it is blocked when it is less than
                        // half an item inside the clip region along the scroll axis.
                        isInputBlocked = localizeYPos > -m_HalfItemSize.y ||
                                         localizeYPos < -m_View.Panel.finalClipRegion.w + m_HalfItemSize.y;
                    }
                    else
                    {
                        isInputBlocked = localizeXPos < m_HalfItemSize.x ||
                                         localizeXPos > m_View.Panel.finalClipRegion.z - m_HalfItemSize.x;
                    }
                    
                    // alreadyVisible is true exactly when pass 0 left this slot without a control,
                    // that is, when its item is newly bound.
                    bool alreadyVisible = controlData.CurrentControl == null;
                    if (controlData.CurrentControl == null)
                    {
                        // pull spare control for a new item
                        foreach (var control in m_SpareControls)
                        {
                            controlData.CurrentControl = control;
                            break;
                        }

                        m_SpareControls.Remove(controlData.CurrentControl);

                        // remove it from previous item maps
                        if (m_VisibleControlsMap.ContainsKey(controlData.CurrentControl))
                        {
                            var prevItem = m_VisibleControlsMap[controlData.CurrentControl];
                            m_VisibleControlsMap.Remove(controlData.CurrentControl);
                            m_VisibleItemsMap.Remove(prevItem);
                        }
                    }
                    
                    // update data
                    controlData.Configurator = nextData;
	                controlData.CurrentControl.Visible = nextData != null;
					// During interpolation-driven synchronizations (bScroll), every visible
					// control blocks input.
					controlData.CurrentControl.IsInputBlocked = controlData.CurrentControl.Visible && (bScroll || (isInputBlocked && BlockPartiallyVisibleItems));
                    if (controlData.CurrentControl.Visible)
                    {
                        m_VisibleItemsList.Add(nextData);

                        UI.RepositionXY(controlData.CurrentControl, localizeXPos, localizeYPos);

                        // update maps
                        if (alreadyVisible)
                        {
                            m_VisibleItemsMap.Add(nextData, controlData.CurrentControl);
                            m_VisibleControlsMap.Add(controlData.CurrentControl, nextData);

                            nextData.UpdateData(controlData.CurrentControl, false);
                        }
                    }
                }

                // compute next position sets
                ++columnIndex;
                // A line holds Rows slots in vertical mode and m_ColumnsPerRow + 1 slots in
                // horizontal mode. After the last slot, the walk moves to the next line.
                if (columnIndex > (m_View.VerticalMode ? m_View.Rows - 1 : m_ColumnsPerRow))
                {
                    columnIndex = 0;
                    ++rowIndex;
                    if (rowIndex < (m_View.VerticalMode ? m_ColumnsPerRow + 1 : m_View.Rows))
                    {
                        // The start of the next line is rowStep plus one line's worth of items
                        // (Rows vertically, one row block horizontally) per line already passed.
                        startItemIndex = rowStep > 0 ? rowStep : 0;
                        startItemIndex += rowIndex * (m_View.VerticalMode ? m_View.Rows : m_RowItemIndexMultiplier);
                        if (m_View.VerticalMode && rowStep < 0)
                        {
                            startItemIndex += rowStep;
                        }
                        if (m_View.VerticalMode)
                        {
                            // Also capped by the items reachable from rowStep across
                            // m_ColumnsPerRow + columnStep lines.
                            endItemIndex = Math.Min(startItemIndex + m_View.Rows - 1, rowStep + m_View.Rows * (m_ColumnsPerRow + columnStep));
                        }
                        else 
                        {
                            // Horizontally, a line never runs past the end of its own row block.
                            endItemIndex = Math.Min(startItemIndex + m_ColumnsPerRow, m_RowItemIndexMultiplier * (rowIndex + 1) - 1);
                        }
                        // Set to one less than the start because the loop increment adds one
                        // before the next slot.
                        itemIndex = startItemIndex - 1;

                        // correct data if needed
                        if (endItemIndex >= m_ItemsList.size)
                        {
                            endItemIndex = m_ItemsList.size - 1;
                        }
                        // A negative rowStep (spring overshoot before the first item) shifts
                        // indices down, so the first slots of the line fall below startItemIndex
                        // and stay empty.
                        if (!m_View.VerticalMode && rowStep<0)
                        {
                            itemIndex += rowStep;
                        }
                    }
                    // Positions advance only in pass 1. Pass 0 only walks the same indices.
                    if (j > 0)
                    {
                        localizeXPos = additionalColumnDisplayOffset;
                        localizeYPos -= m_ItemSize.y;
                    }
                }
                else if (j > 0)
                {
                    localizeXPos += m_ItemSize.x;
                }
            }
        }

        updateScrollButtons();
        
        // Scroll-driven calls come from SetScrollPos, which requests the scroll-bar update itself.
        if (!bScroll)
        {
            m_bUpdateScrollBar = true;
        }
    }
    public void SetScrollPos(float scrollPos)
    {
        SetScrollPos(scrollPos, false, false);
    }
    private void SetScrollPos(float scrollPos, bool bIsInterpolating, bool bAllowSpringEffect)
    {
        // compute current row
        float rowPrev = Mathf.Floor(m_ScrollPos);
        // The spring range is allowed only when there is something to scroll and the caller asks
        // for it.
        float springLength = m_MaxScrollPos > 0 && bAllowSpringEffect ? m_ScrollingOffset : 0;
        m_ScrollPos = Mathf.Clamp(scrollPos, -springLength, m_MaxScrollPos + springLength);
        float row = Mathf.Floor(m_ScrollPos);
        if (row != rowPrev || m_bWasInterpolating != bIsInterpolating)
        {
            // synchronize list
            synchronizeList(bIsInterpolating);
        }
        m_bWasInterpolating = bIsInterpolating;

        // update buttons, update scroll bar
        updateScrollButtons();
        m_bUpdateScrollBar = true;
    }
    /// <summary>
    /// If an interpolation is already running in the same direction, the offset becomes the
    /// distance left to its target, plus one step when that is under a step. Example: step 100,
    /// target 300, position 250 gives 150, so the new target is 400 and repeated clicks stack.
    /// </summary>
    private void onScroll(bool bScrollRight, float offset, bool bInvert = false)
    {
		float scrollOffset = offset;
        if (m_ScrollingInterpolator.IsActive)
        {
            bool bScrollingToRight = m_ScrollingInterpolator.TargetValue > m_ScrollingInterpolator.StartValue;
            if (bScrollingToRight == bScrollRight)
            {
                scrollOffset = Mathf.Abs(m_ScrollingInterpolator.TargetValue - m_ScrollPos);
                if (scrollOffset < m_ScrollingOffset)
                {
                    scrollOffset += m_ScrollingOffset;
                }
            }
        }
        if (!bScrollRight)
        {
            scrollOffset = -scrollOffset;
        }
        interpolateScrollPosition(m_ScrollPos + scrollOffset, bInvert);
    }
    private void interpolateScrollPosition(float targetScrollPos, bool bInvert)
    {
        // Snaps to a multiple of m_ScrollingOffset, rounding up normally and down when bInvert is
        // set. Example: step 100 turns 250 into 300, or into 200 with bInvert.
        targetScrollPos = bInvert ? Mathf.Floor(targetScrollPos / m_ScrollingOffset) * m_ScrollingOffset
                                  : Mathf.Ceil(targetScrollPos / m_ScrollingOffset) * m_ScrollingOffset;
        m_ScrollingInterpolator.StartValue = m_ScrollPos;
        m_ScrollingInterpolator.TargetValue = Mathf.Clamp(targetScrollPos, 0, m_MaxScrollPos);

        // compute duration
        float dist = Mathf.Abs(m_ScrollingInterpolator.TargetValue - m_ScrollingInterpolator.StartValue);
        // Moves shorter than one step get a proportionally shorter duration. A 40 px move with a
        // 100 px step takes 0.4 of the default.
        float durationFactor = dist < m_ScrollingOffset ? dist / m_ScrollingOffset : 1;
        m_ScrollingInterpolator.Duration = m_DefaultScrollingInterpolationDuration*durationFactor*m_View.ScrollingSpeedMultiplier;

        m_ScrollingInterpolator.Start();
    }
    private void updateScrollButtons()
    {
        // Button 0 is shown when the list can move back and button 1 when it can move forward. Any
        // other buttons are left unchanged.
        for (int i = 0; i < m_View.ScrollButtons.Length; ++i)
        {
            UICustomButton button = m_View.ScrollButtons[i];
            if (button != null)
            {
                switch (i)
                {
                    case 0:
                        button.Visible = Visible && m_ScrollPos > 0;
                        break;

                    case 1:
                        button.Visible = Visible && m_ScrollPos < m_MaxScrollPos;
                        break;
                }
            }
        }
    }
    private void updateScrollBar()
    {
        if (m_View.ScrollBar == null)
        {
            return;
        }

        // Nothing to scroll: the bar is hidden, emptied and made non-interactive.
        if (m_MaxScrollPos == 0)
        {
            m_View.ScrollBar.alpha = 0;
            m_View.ScrollBar.barSize = 0;
            m_View.ScrollBar.value = 0;
            m_View.ScrollBar.AllowCollision = false;
            return;
        }

        float sliderAlpha = 0.0f;
        if (Visible)
        {
            // The bar is opaque while forced, while interpolating, or during an actual drag.
            // Otherwise, while the fade runs, it follows the inverse of the fade curve.
            if (m_bForceScrollBarVisibility || m_ScrollingInterpolator.IsActive || (m_bPressed && m_CumulativeDragDelta != 0))
            {
                sliderAlpha = 1;
            }
            else if (m_ScrollBarInterpolator.IsActive)
            {
                sliderAlpha = 1 - m_ScrollBarInterpolator.GetValue(0);
            }
        }

        if (sliderAlpha != m_View.ScrollBar.alpha)
        {
            m_View.ScrollBar.alpha = sliderAlpha;
        }
        if (sliderAlpha > 0)
        {
            // Overshoot past either end is clamped out of the value and shrinks the bar instead.
            float sliderScrollPos = m_ScrollPos;
            float localOffset = 0;
            if (sliderScrollPos < 0)
            {
                localOffset = -sliderScrollPos;
                sliderScrollPos = 0;
            }
            else if (m_ScrollPos > m_MaxScrollPos)
            {
                localOffset = sliderScrollPos - m_MaxScrollPos;
                sliderScrollPos = m_MaxScrollPos;
            }
            float itemSize = m_View.VerticalMode ? m_ItemSize.y : m_ItemSize.x;
            // Example (horizontal, 3 fully visible, 10 items, no overshoot): bar size 3 / 10 =
            // 0.3.
            m_View.ScrollBar.barSize = (((float)m_FullyVisibleColumnsPerRow) - localOffset / itemSize) /
                                     (m_View.VerticalMode ? m_RowItemIndexMultiplier : m_ItemsList.size);
            m_View.ScrollBar.value = sliderScrollPos / m_MaxScrollPos;
        }
        m_View.ScrollBar.AllowCollision = sliderAlpha > 0;
    }

    // public methods
    public UIList(UIListView view)
    {
        // With an invalid view this logs an error and returns before m_View is set.
        if (view == null || view.Panel == null || view.BoxCollision == null || view.ItemPrefab == null)
        {
            Debug.LogError("UI list view has invalid settings!");
            return;
        }

        m_View = view;
        m_View.Owner = this;

        // create animations
		m_ScrollingInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.UIListScrollingCurve, true);
		m_ScrollBarInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.UIListScrolBarFadingCurve, true);
	    // The curve's own duration is kept as the base, because later durations are scaled from
	    // it.
	    m_DefaultScrollingInterpolationDuration = m_ScrollingInterpolator.Duration;

        // get list items group
        Control item = UI.AddUIObject<Control>(View.CachedGameObject, View.ItemPrefab);

        // compute item size and visible columns
        m_ItemSize = new Vector2(Mathf.Round(item.BoxCollision.size.x), Mathf.Round(item.BoxCollision.size.y));
        // Item size comes from the collider of a first control instantiated from the prefab,
        // rounded to whole pixels. That control also becomes the first member of the pool.
        m_HalfItemSize = new Vector2(Mathf.Round(m_ItemSize.x / 2), Mathf.Round(m_ItemSize.y / 2));
		m_ScrollingOffset = (m_View.VerticalMode ? m_ItemSize.y : m_ItemSize.x) * m_View.ScrollingAccelerationMultiplier;

		prepareListItem(item);
        // The initial Reinitialize skips button and bar updates. The buttons are hidden explicitly
        // below.
        Reinitialize(true);

        // connect scroll buttons
        for (int i = 0; i < View.ScrollButtons.Length; ++i)
        {
            UICustomButton button = View.ScrollButtons[i];
            // Button 0 scrolls back one step and every other button scrolls forward one step.
            if (i == 0)
            {
                button.onClickAction = delegate(UICustomButton b)
                {
                    onScroll(false, m_ScrollingOffset);
                };
            }
            else
            {
                button.onClickAction = delegate(UICustomButton b)
                {
                    onScroll(true, m_ScrollingOffset);
                };
            }
            button.Visible = false;
        }
    }

    // interface
    IEnumerator IEnumerable.GetEnumerator()
    {
        return m_ItemsList.GetEnumerator();
    }
    void ICollection.CopyTo(Array array, int index)
    {
        for (int i = 0; i < m_ItemsList.size; ++i)
        {
            array.SetValue(m_ItemsList.buffer[i], index + i);
        }
    }
    int ICollection.Count { get { return ItemsCount; } }
    /// <summary>
    /// Reports the lock state.
    /// </summary>
    bool ICollection.IsSynchronized { get { return IsLocked; } }
    object ICollection.SyncRoot { get { return this; } }
    bool IList.IsReadOnly { get { return false; } }
    bool IList.IsFixedSize { get { return false; } }
    object IList.this[int index]
    {
        get { return m_ItemsList[index]; }
        set
        {
            // Only the slot is replaced and the bar is flagged. m_ItemsMap is left as it was and
            // no resynchronization runs.
            if (value is ItemConfigurator && m_ItemsList[index] != value)
            {
                m_ItemsList[index] = (ItemConfigurator)value;

                m_bUpdateScrollBar = true;
            }
        }
    }
    int IList.Add(object value)
    {
        ItemConfigurator data = value as ItemConfigurator;
        if (data == null || !Insert(data, -1))
        {
            return -1;
        }
        // Insert with -1 appends, so a successful add lands at the last index.
        return m_ItemsList.size - 1;
    }
    bool IList.Contains(object value)
    {
        ItemConfigurator data = value as ItemConfigurator;
        return data != null && m_ItemsList.Contains(data);
    }
    int IList.IndexOf(object value)
    {
        ItemConfigurator data = value as ItemConfigurator;
        return data != null ? m_ItemsList.IndexOf(data) : -1;
    }
    void IList.Insert(int index, object value)
    {
        ItemConfigurator data = value as ItemConfigurator;
        if (data != null)
        {
            Insert(data, index);
        }
    }
    void IList.Remove(object value)
    {
        Remove(value as ItemConfigurator);
    }
    void IList.RemoveAt(int index)
    {
        RemoveAt(index);
    }

	// actions
    public void ForEachItem(ListIterator callback)
    {
        for (int index = 0; index < m_ItemsList.size; ++index)
        {
            // The callback returns false to stop the walk early.
            if (!callback.Invoke(m_ItemsList.buffer[index]))
            {
                break;
            }
        }
    }
    public void Reinitialize(bool bInitialUpdate = false)
    {
        // update clipping region and box collision size
        Vector3 localCenter = m_View.BoxCollision.center;
        Vector3 localSize = m_View.BoxCollision.size;
        // The view's collider is fitted to the panel's final clip region, whose z and w are width
        // and height.
        localCenter.x = m_View.Panel.finalClipRegion.x;
        localCenter.y = m_View.Panel.finalClipRegion.y;
        localSize.x = m_View.Panel.finalClipRegion.z;
        localSize.y = m_View.Panel.finalClipRegion.w;
        m_View.BoxCollision.center = localCenter;
        m_View.BoxCollision.size = localSize;

        // compute items count
        float size = m_View.VerticalMode
                     ? m_View.Panel.finalClipRegion.w/m_ItemSize.y
                     : m_View.Panel.finalClipRegion.z/m_ItemSize.x;
        // Example: a 350 px clip with 100 px items gives 4 rounded up and 3 fully visible.
        m_ColumnsPerRow = Mathf.CeilToInt(size);
        m_FullyVisibleColumnsPerRow = Mathf.FloorToInt(size);

        // recompute states
        processItemsCountChange();

        // update controls count if needed
        int controlsCount = GetNeededControlsCount();
        // The pool only grows and is never shrunk here.
        for (int index = m_ControlsList.size; index < controlsCount; ++index)
        {
            Control consoleElement = UI.AddUIObject<Control>(m_View.CachedGameObject, m_View.ItemPrefab);
            prepareListItem(consoleElement);
        }

        // update controls data size
        m_IndicesData = new ControlData[m_ControlsList.size];
        for (int index = 0; index < m_ControlsList.size; ++index)
        {
            m_IndicesData[index] = new ControlData(m_ControlsList.buffer[index]);
        }

        if (!bInitialUpdate)
        {
            updateScrollButtons();
            updateScrollBar();
        }
    }

    private void processItemsCountChange()
    {
        float itemSize = m_View.VerticalMode ? m_ItemSize.y : m_ItemSize.x;
        // Example: 10 items, Rows 1, 3 fully visible, 100 px items give (10 - 3) * 100 = 700.
        m_MaxScrollPos = (Mathf.Ceil((float) m_ItemsList.size/m_View.Rows) - m_FullyVisibleColumnsPerRow)*itemSize;
        if (m_MaxScrollPos <= 0 && m_FullyVisibleColumnsPerRow < m_ColumnsPerRow)
        {
            // Example (horizontal, Rows 2, 6 items, 3 of 4 fully visible): the formula gives (3 -
            // 3) * 100 = 0, but 6 > 3, so the maximum becomes 100 to reveal the clipped column.
            if (m_ItemsList.size >
                (m_View.VerticalMode ? m_FullyVisibleColumnsPerRow*m_View.Rows : m_FullyVisibleColumnsPerRow))
            {
                m_MaxScrollPos = itemSize*(m_ColumnsPerRow - m_FullyVisibleColumnsPerRow);
            }
        }
        if (m_MaxScrollPos < 0)
        {
            m_MaxScrollPos = 0;
        }

        // Example (horizontal, Rows 2, 7 items): the multiplier becomes ceil(7 / 2) = 4, so row 0
        // holds items 0–3 and row 1 holds items 4–6.
        int rowMultiplier = m_View.VerticalMode ? m_View.Rows : m_ColumnsPerRow;
        if (!m_View.VerticalMode && m_View.Rows == 2)
        {
            rowMultiplier = m_View.Rows;
        }
        m_RowItemIndexMultiplier = Mathf.CeilToInt((float) m_ItemsList.size/rowMultiplier);
        // Raised to at least the line capacity, but never above the item count.
        if (m_RowItemIndexMultiplier < (m_View.VerticalMode ? m_View.Rows : m_ColumnsPerRow))
        {
            m_RowItemIndexMultiplier = Math.Min(m_ItemsList.size, m_View.VerticalMode ? m_View.Rows : m_ColumnsPerRow);
        }
    }

	// acessors
    public void Add(ItemConfigurator data)
    {
        Insert(data, -1);
    }
    public virtual bool Insert(ItemConfigurator data, int index)
    {
        // An item without a UniqueID, or with an ID already in the list, is rejected with a
        // warning and false.
        if (data.UniqueID == null)
        {
            Debug.LogWarning("Can't insert item " + data + " into UI list, because it is invalid!");
            return false;
        }
        if (m_ItemsMap.ContainsKey(data.UniqueID))
        {
            Debug.LogWarning("Can't insert item " + data + " into UI list, because it is already added!");
            return false;
        }

        // insert item
        if (index < 0 || index >= m_ItemsList.size)
        {
            // An out-of-range index, including -1, appends.
            m_ItemsList.Add(data);
        }
        else
        {
            m_ItemsList.Insert(index, data);
        }

        m_ItemsMap.Add(data.UniqueID, data);

        // Scroll limits and the row multiplier must be current before synchronizeList, which reads
        // them.
        processItemsCountChange();
        synchronizeList();

        return true;
    }
    public virtual bool Remove(ItemConfigurator data)
    {
        // The lookup is by UniqueID, so null or unknown items return false.
        if (data == null || !m_ItemsMap.ContainsKey(data.UniqueID))
        {
            Debug.LogWarning("Can't remove item " + data + " from UI list, because it was not added!");
            return false;
        }

        // remove item
        m_ItemsList.Remove(data);
        m_ItemsMap.Remove(data.UniqueID);

        // The binding is dropped from both maps. Its control stays pooled and becomes spare on the
        // next synchronization.
        if (m_VisibleItemsMap.ContainsKey(data))
        {
            if (data.CachedControl != null)
            {
                m_VisibleControlsMap.Remove(data.CachedControl);
            }
            m_VisibleItemsMap.Remove(data);
        }

        processItemsCountChange();
        synchronizeList();

        return true;
    }
    public bool RemoveAt(int index)
    {
        if (index < 0 || index >= m_ItemsList.size)
        {
            Debug.LogWarning("Can't remove item from UI list at index " + index + ", because it is out of bounds!");
            return false;
        }

        // remove item
        ItemConfigurator data = m_ItemsList[index];
        m_ItemsList.RemoveAt(index);
        m_ItemsMap.Remove(data.UniqueID);

        if (m_VisibleItemsMap.ContainsKey(data))
        {
            if (data.CachedControl != null)
            {
                m_VisibleControlsMap.Remove(data.CachedControl);
            }
            m_VisibleItemsMap.Remove(data);
        }

        processItemsCountChange();
        synchronizeList();

        return true;
    }
    public void Clear()
    {
        // clear main list
        m_ItemsList.Clear();
        // The scroll position is kept. synchronizeList then hides every control because no items
        // are left.
        m_ItemsMap.Clear();
        m_VisibleItemsMap.Clear();
        m_VisibleControlsMap.Clear();

        processItemsCountChange();
        synchronizeList();
    }

    public ItemConfigurator GetItemByID(object id)
    {
        // Returns null for an unknown ID.
        return m_ItemsMap.ContainsKey(id) ? m_ItemsMap[id] : null;
    }
    public bool IsItemVisible(ItemConfigurator data)
    {
        return Visible && data != null && m_VisibleItemsMap.ContainsKey(data);
    }
    public bool IsItemFullyVisible(ItemConfigurator data)
    {
        if (!Visible || data == null || !m_VisibleItemsMap.ContainsKey(data))
        {
            return false;
        }
        // m_VisibleItemsList is ordered by slot, so only its first fully-visible-per-line times
        // Rows entries count as fully visible.
        int items = m_FullyVisibleColumnsPerRow*m_View.Rows;
        if (items > m_VisibleItemsList.size)
        {
            items = m_VisibleItemsList.size;
        }
        for (int index = 0; index < items; ++index)
        {
            if (m_VisibleItemsList[index] == data)
            {
                return true;
            }
        }
        return false;
    }

    // scrolling
    public void ResetScrolling()
    {
        m_ScrollingInterpolator.Stop();
        m_ScrollBarInterpolator.Stop();

        m_CumulativeDragDelta = 0;
        m_ScrollPos = 0;

        synchronizeList();
    }
    public void FinishScrolling()
    {
        // process dragging
        if (m_bPressed && m_CumulativeDragDelta != 0)
        {
            // An unfinished drag is released so that its snap animation starts before being
            // finished below.
            onPress(false);
        }

        // finish scrolling interpolation
        if (m_ScrollingInterpolator.IsActive)
        {
            m_ScrollingInterpolator.Finish();
            // Finish moves the interpolator to its end, and its value is applied at once.
            SetScrollPos(m_ScrollingInterpolator.GetValue(0));
        }

        // finish scroll bar interpolation
        if (m_ScrollBarInterpolator.IsActive || m_bUpdateScrollBar)
        {
            m_ScrollBarInterpolator.Finish();
            m_bUpdateScrollBar = false;
            updateScrollBar();
        }
    }
    public float GetMaxScrollPos()
    {
        return m_MaxScrollPos;
    }
    public void SaveScrollingPosition()
    {
        m_SavedScrollPos = m_ScrollPos;
    }
    public void RestoreScrollingPosition()
    {
        // Clamped to the current limits. No resynchronization or button update happens here.
        m_ScrollPos = Mathf.Clamp(m_SavedScrollPos, 0, m_MaxScrollPos);
    }

    // updates
    public void UpdateItems(bool bForce = false)
    {
		for(int i = 0; i < m_VisibleItemsList.size; i++)
		{
			UpdateItem(m_VisibleItemsList.buffer[i], bForce);
		}
    }
    public void UpdateItem(ItemConfigurator item, bool bForce = false)
    {
        if (item != null && m_VisibleItemsMap.ContainsKey(item))
        {
			// Visible items are refreshed through the control they are bound to.
			item.UpdateData(item.CachedControl, bForce);
        }
    }
	public void Tick()
    {
        if (m_bSliderControl)
        {
            // While the bar is held, its 0–1 value maps linearly onto the scroll range.
            SetScrollPos(m_MaxScrollPos*m_View.ScrollBar.value, false, false);
            return;
        }

        // update scrolling state
        if (m_ScrollingInterpolator.IsActive)
        {
            // scrolling in progress
            float value = m_ScrollingInterpolator.GetValue(0);
            // IsActive is read after sampling, so it reflects the state after this sample.
            bool bIsInterpolating = m_ScrollingInterpolator.IsActive;
            SetScrollPos(value, bIsInterpolating, true);

            // start slider fading animation if needed
            if (!bIsInterpolating)
            {
                // Once the interpolation ends, the scroll bar fade begins.
                m_ScrollBarInterpolator.Start();
            }
        }
        else if (m_ScrollBarInterpolator.IsActive)
        {
            m_bUpdateScrollBar = true;
        }

        // update slider state
        if (m_bUpdateScrollBar)
        {
            m_bUpdateScrollBar = false;
            updateScrollBar();
        }
    }
    public void onPress(bool bPressed)
	{
        // set states
		this.m_bPressed = bPressed;

        if(bPressed == true)
        {
            // pause scrolling interpolation if needed
            m_ScrollingInterpolator.Pause();
            // A press during the fade while the bar is still fully opaque stops the fade and keeps
            // the bar shown.
            if (m_View.ScrollBar != null && m_ScrollBarInterpolator.IsActive && m_View.ScrollBar.alpha == 1)
            {
                m_ScrollBarInterpolator.Stop();
                m_bForceScrollBarVisibility = true;
                m_bUpdateScrollBar = true;
            }
        }
        else
        {
            // resume scrolling interpolation if needed
			m_ScrollingInterpolator.Resume();

            float scrollOffset = m_CumulativeDragDelta;
            if (scrollOffset == 0)
            {
                return;
            }
            // Overshoot before the start always snaps forward.
            if (m_ScrollPos < 0)
            {
                scrollOffset = m_ScrollingOffset;
            }

            bool bScrollingToRight = scrollOffset > 0;
            float dist = Mathf.Abs(scrollOffset);

            float f = dist/m_ScrollingOffset;
            // Drags shorter than half a step add no step and longer ones round up. With a 100 px
            // step, 40 px gives 0 and 60 px gives 1.
            float stepsToBeDone = dist < m_ScrollingOffset*0.5f ? Mathf.Floor(f) : Mathf.Ceil(f);

            float newScrollPosition = m_ScrollPos;
            float dragOffset = m_ScrollingOffset*stepsToBeDone;
            if (!bScrollingToRight)
            {
                dragOffset = -dragOffset;
            }

            float i = 0;
            if (m_ScrollingInterpolator.IsActive &&
                bScrollingToRight == m_ScrollingInterpolator.TargetValue > m_ScrollingInterpolator.StartValue)
            {
                i = Mathf.Abs(m_ScrollingInterpolator.TargetValue - m_ScrollingInterpolator.StartValue);
                newScrollPosition += bScrollingToRight ? i : -i;
            }

            float adjustedScrollPosition = 0;
            // Example: a 60 px drag forward from 100 leaves m_ScrollPos 160 with dragOffset 100,
            // so j = 2.6 floors to 2 and the target is 200. A 40 px drag gives j = 1.4, which
            // floors to 1 and snaps back to 100.
            float j = ((float) newScrollPosition + dragOffset)/m_ScrollingOffset;
            if (i != 0)
            {
                adjustedScrollPosition = Mathf.Round(j);
            }
            else
            {
                adjustedScrollPosition = bScrollingToRight ? Mathf.Floor(j) : Mathf.Ceil(j);
            }
            newScrollPosition = (float) (adjustedScrollPosition)*m_ScrollingOffset;
            // If the position is at or before 0, the target is pinned to 0.
            newScrollPosition = Mathf.Clamp(newScrollPosition, 0, m_ScrollPos > 0 ? m_MaxScrollPos : 0);

            // The duration scales with the number of steps to travel, capped at twice the default.
            float velocityFactor = Mathf.Abs(m_ScrollPos - newScrollPosition)/m_ScrollingOffset;
            if (velocityFactor < 0)
            {
                velocityFactor = 0.001f;
            }
            else if (velocityFactor > 2)
            {
                velocityFactor = 2;
            }

            m_ScrollingInterpolator.StartValue = m_ScrollPos;
            m_ScrollingInterpolator.TargetValue = newScrollPosition;
            m_ScrollingInterpolator.Duration = m_DefaultScrollingInterpolationDuration*velocityFactor*m_View.ScrollingSpeedMultiplier;
            m_ScrollingInterpolator.Start();

            m_CumulativeDragDelta = 0;
        }
    }
	public void onDrag(GameObject draggedObject, Vector2 delta)
    {
        // Only left-button drags scroll.
        if (UICamera.currentKey != KeyCode.Mouse0)
        {
            return;
        }

		if (!m_bPressed || !m_bAllowScrolling || IsScrollingBlocked)
        {
            return;
        }

        // Dragging up or to the left increases the scroll position.
        float dragDelta = (m_View.VerticalMode ? delta.y : -delta.x) / UIRoot.LogicalMultiplier; // -delta.x or +delta.y
        // A change of direction restarts the accumulated delta.
        if (dragDelta != 0 && dragDelta > 0 != m_CumulativeDragDelta > 0)
        {
            m_CumulativeDragDelta = dragDelta;
        }
        else
        {
            m_CumulativeDragDelta += dragDelta;
        }
        
        SetScrollPos(m_ScrollPos + dragDelta, false, true);
    }
    public void onScroll(float delta)
    {
        // A negative delta scrolls forward and rounds up. Zero or positive scrolls back and rounds
        // down, by |delta| steps.
        onScroll(delta < 0, m_ScrollingOffset*Mathf.Abs(delta), delta >= 0);
    }
    public void onScrollBarPressed(bool bPressed)
    {
        m_bSliderControl = bPressed;
        if (!m_bSliderControl)
        {
            // On release, the nearest step is found and a ±1 fake drag makes onPress(false) snap
            // to it. The ±1 is below half a step, so no step is added and only the floor or
            // ceiling picks the target.
            float offset = m_ScrollingOffset*Mathf.Round(m_ScrollPos/m_ScrollingOffset);
            m_CumulativeDragDelta = offset >= m_ScrollPos ? -1 : 1;
            onPress(false);
            if (m_ScrollingInterpolator.IsActive)
            {
                SetScrollPos(m_ScrollingInterpolator.TargetValue);
            }
        }
        // Any interpolation still running (all of them when the bar is pressed) is stopped.
        if (m_ScrollingInterpolator.IsActive)
        {
            m_ScrollingInterpolator.Stop();
            m_CumulativeDragDelta = 0;
        }
    }
    public bool ScrollToItem(ItemConfigurator item)
    {
        for (int index = 0; index < m_ItemsList.size; ++index)
        {
            ItemConfigurator data = m_ItemsList.buffer[index];
            if (data == item)
            {
                // scroll
                float offset = m_View.VerticalMode ? m_ItemSize.y : m_ItemSize.x;
                float newScrollPosition = 0;
                if (m_View.VerticalMode)
                {
                    newScrollPosition = offset*Mathf.Floor((float) index/m_View.Rows);
                }
                else
                {
                    // In horizontal mode with two rows, the column is the index within its row
                    // block. With blocks of 4, index 6 gives 2 * 100 = 200.
                    newScrollPosition = offset*(m_View.Rows == 2 ? index % m_RowItemIndexMultiplier : index);
                }
                SetScrollPos(Mathf.Clamp(newScrollPosition, 0, m_MaxScrollPos));
                break;
            }
        }

        // Returns true whether or not the item was found.
        return true;
    }
	/// <summary>
	/// Scrolls one step, rounding up.
	/// </summary>
	public void Scroll(bool bRightOrDown) { onScroll(bRightOrDown, m_ScrollingOffset); }
}
