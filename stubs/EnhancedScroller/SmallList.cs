// Stand-in for EnhancedScroller (EnhancedUI): SmallList, the list of the scroller's active cells.
using System.Collections.Generic;

namespace EnhancedUI.EnhancedScroller
{
	public class SmallList<T>
	{
		readonly List<T> data = new List<T>();
		public int Count => data.Count;
		public T this[int i] { get => data[i]; set => data[i] = value; }
		internal void Insert(int index, T item) => data.Insert(index, item);
		internal void RemoveAt(int index) => data.RemoveAt(index);
		internal void Clear() => data.Clear();
	}
}
