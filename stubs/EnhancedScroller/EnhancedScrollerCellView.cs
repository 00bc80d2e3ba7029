// Stand-in for EnhancedScroller (EnhancedUI): the base of a cell; the scroller keeps its identifier and indexes on it.
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
	public class EnhancedScrollerCellView : MonoBehaviour
	{
		// cells of one identifier (and class) are recycled for each other
		public string cellIdentifier;
		[System.NonSerialized] public int cellIndex;
		[System.NonSerialized] public int dataIndex;
		[System.NonSerialized] public bool active;
	}
}
