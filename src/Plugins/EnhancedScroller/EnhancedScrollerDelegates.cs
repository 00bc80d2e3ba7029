/*
 * Delegate signatures for scroller callbacks: a cell view becomes visible or is recycled, the
 * scroller scrolls, snaps to a cell, or starts and stops scrolling or tweening.
 */
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public delegate void CellViewVisibilityChangedDelegate(EnhancedScrollerCellView cellView);

    public delegate void CellViewWillRecycleDelegate(EnhancedScrollerCellView cellView);

    /// <summary>
    /// Receives the scroll value as a Vector2 together with a single scroll position.
    /// </summary>
    public delegate void ScrollerScrolledDelegate(EnhancedScroller scroller, Vector2 val, float scrollPosition);

    public delegate void ScrollerScrollingChangedDelegate(EnhancedScroller scroller, bool scrolling);

    public delegate void ScrollerSnappedDelegate(EnhancedScroller scroller, int cellIndex, int dataIndex, EnhancedScrollerCellView cellView);

    public delegate void ScrollerTweeningChangedDelegate(EnhancedScroller scroller, bool tweening);
}
