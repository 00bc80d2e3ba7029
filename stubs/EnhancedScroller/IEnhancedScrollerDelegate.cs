// Stand-in for EnhancedScroller (EnhancedUI): the delegate that tells the scroller how many cells there are, their sizes, and makes them.
namespace EnhancedUI.EnhancedScroller
{
	public interface IEnhancedScrollerDelegate
	{
		int GetNumberOfCells(EnhancedScroller scroller);
		float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
		EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
	}
}
