// Stand-in for EnhancedScroller (EnhancedUI): a ScrollRect whose delegate makes the cells; only the cells in view are active
// (the others are recycled), placed in a container that the scroller makes as the ScrollRect's content; jumps (tweened or not),
// snapping and looping work as in the library. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedUI.EnhancedScroller
{
	[RequireComponent(typeof(ScrollRect))]
	public class EnhancedScroller : MonoBehaviour
	{
		public enum ScrollDirectionEnum { Vertical, Horizontal }
		public enum LoopJumpDirectionEnum { Closest, Up, Down }
		/// <summary>
		/// The library has more tween types than these six.
		/// </summary>
		public enum TweenType { immediate, linear, spring, easeInQuad, easeOutQuad, easeInOutQuad }

		public ScrollDirectionEnum scrollDirection;
		public float spacing;
		public RectOffset padding = new RectOffset();
		[SerializeField] bool loop;
		public float snapWatchOffset, snapJumpToOffset, snapCellCenterOffset;
		public bool snapUseCellSpacing = true;
		public TweenType snapTweenType;
		public float snapTweenTime;

		IEnhancedScrollerDelegate _delegate;
		ScrollRect _scrollRect;
		RectTransform _scrollRectTransform, _container, _recycledContainer;
		bool _initialized, _reloadData, _settingPosition;
		float _scrollPosition, _lastScrollRectSize;
		int _cellCount;
		readonly List<float> _sizes = new List<float>();   // the cells' sizes, with the spacing before them
		readonly List<float> _offsets = new List<float>(); // where each cell ends
		readonly List<EnhancedScrollerCellView> _recycled = new List<EnhancedScrollerCellView>();
		readonly SmallList<EnhancedScrollerCellView> _activeCellViews = new SmallList<EnhancedScrollerCellView>();
		float _loopFirstScrollPosition, _loopLastScrollPosition, _loopFirstJumpTrigger, _loopLastJumpTrigger;
		Coroutine _tween;

		public IEnhancedScrollerDelegate Delegate { get => _delegate; set { _delegate = value; _reloadData = true; } }
		public ScrollRect ScrollRect { get { Init(); return _scrollRect; } }
		public SmallList<EnhancedScrollerCellView> activeCellViews => _activeCellViews;
		public bool Loop => loop;
		public int NumberOfCells => _delegate != null ? _delegate.GetNumberOfCells(this) : 0;
		public Vector2 Velocity { get => ScrollRect.velocity; set => ScrollRect.velocity = value; }
		bool Vertical => scrollDirection == ScrollDirectionEnum.Vertical;
		float PadBefore => Vertical ? padding.top : padding.left;
		float PadAfter => Vertical ? padding.bottom : padding.right;
		float ContentSize => _offsets.Count == 0 ? 0f : _offsets[_offsets.Count - 1] + PadBefore + PadAfter;
		public float ScrollRectSize { get { Init(); return Vertical ? _scrollRectTransform.rect.height : _scrollRectTransform.rect.width; } }
		public float ScrollSize => Mathf.Max(ContentSize - ScrollRectSize, 0f);
		public float ScrollPosition { get => _scrollPosition; set => SetPosition(value); }

		void Awake() => Init();

		// the container of the cells replaces the ScrollRect's content, as the library does
		void Init()
		{
			if (_initialized) return;
			_initialized = true;
			_scrollRect = GetComponent<ScrollRect>();
			_scrollRectTransform = GetComponent<RectTransform>();
			if (_scrollRectTransform == null) _scrollRectTransform = gameObject.AddComponent<RectTransform>();
			if (_scrollRect.content != null) DestroyImmediate(_scrollRect.content.gameObject);
			var go = new GameObject("Container", typeof(RectTransform));
			go.transform.SetParent(_scrollRectTransform, false);
			HorizontalOrVerticalLayoutGroup layout = Vertical ? go.AddComponent<VerticalLayoutGroup>() : go.AddComponent<HorizontalLayoutGroup>();
			layout.spacing = spacing;
			layout.padding = padding;
			layout.childAlignment = TextAnchor.UpperLeft;
			_container = go.GetComponent<RectTransform>();
			_container.anchorMin = Vertical ? new Vector2(0f, 1f) : Vector2.zero;
			_container.anchorMax = Vertical ? Vector2.one : new Vector2(0f, 1f);
			_container.pivot = Vertical ? new Vector2(0.5f, 1f) : new Vector2(0f, 0.5f);
			_container.sizeDelta = Vector2.zero;
			_container.anchoredPosition = Vector2.zero;
			_scrollRect.content = _container;
			_scrollRect.vertical = Vertical;
			_scrollRect.horizontal = !Vertical;
			var recycled = new GameObject("Recycled Cells", typeof(RectTransform));
			recycled.transform.SetParent(_scrollRectTransform, false);
			recycled.SetActive(false);
			_recycledContainer = recycled.GetComponent<RectTransform>();
		}

		void OnEnable() { Init(); _scrollRect.onValueChanged.AddListener(OnScrollRectValueChanged); }
		void OnDisable() { if (_scrollRect != null) _scrollRect.onValueChanged.RemoveListener(OnScrollRectValueChanged); }

		/// <summary>
		/// Nothing snaps by itself here. The library's Update snaps once the velocity falls below
		/// its threshold while snapping is on.
		/// </summary>
		void Update()
		{
			if (_reloadData) ReloadData();
			else if (_offsets.Count > 0 && ScrollRectSize != _lastScrollRectSize) { Resize(); SetPosition(_scrollPosition); }
		}

		// asks the delegate again for the cells, and goes to the position (0 the start, 1 the end)
		public void ReloadData(float scrollPositionFactor = 0f)
		{
			Init();
			_reloadData = false;
			Resize();
			SetPosition(scrollPositionFactor * ScrollSize);
		}

		// a recycled cell made from that prefab, else a new copy of it
		public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
		{
			Init();
			// This also matches the cell's type, while the library reuses any recycled cell with
			// the same cellIdentifier.
			var cell = _recycled.Find(c => c != null && c.cellIdentifier == cellPrefab.cellIdentifier && c.GetType() == cellPrefab.GetType());
			if (cell != null)
			{
				_recycled.Remove(cell);
				return cell;
			}
			cell = Instantiate(cellPrefab, _container, false);
			cell.cellIdentifier = cellPrefab.cellIdentifier;
			return cell;
		}

		public int GetCellViewIndexAtPosition(float position)
		{
			int start = 0, end = _offsets.Count - 1;
			while (start < end)
			{
				int middle = (start + end) / 2;
				if (_offsets[middle] + PadBefore >= position + (PadBefore == 0f ? 0f : 1.00001f)) end = middle;
				else start = middle + 1;
			}
			return Mathf.Max(start, 0);
		}

		public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0f, float cellOffset = 0f, bool useSpacing = true,
			TweenType tweenType = TweenType.immediate, float tweenTime = 0f, Action jumpComplete = null,
			LoopJumpDirectionEnum loopJumpDirection = LoopJumpDirectionEnum.Closest)
		{
			float cellOffsetPosition = 0f;
			if (cellOffset != 0f)
			{
				float cellSize = _delegate != null ? _delegate.GetCellViewSize(this, dataIndex) : 0f;
				if (useSpacing)
				{
					cellSize += spacing;
					if (dataIndex > 0 && dataIndex < NumberOfCells - 1) cellSize += spacing;
				}
				cellOffsetPosition = cellSize * cellOffset;
			}
			if (scrollerOffset == 1f) cellOffsetPosition += PadAfter;
			float offset = -(scrollerOffset * ScrollRectSize) + cellOffsetPosition;
			float newPosition;
			if (loop && _cellCount > 0)
			{
				float set1 = PositionBefore(dataIndex) + offset, set2 = PositionBefore(dataIndex + _cellCount) + offset, set3 = PositionBefore(dataIndex + _cellCount * 2) + offset;
				float d1 = Mathf.Abs(_scrollPosition - set1), d2 = Mathf.Abs(_scrollPosition - set2), d3 = Mathf.Abs(_scrollPosition - set3);
				switch (loopJumpDirection)
				{
					case LoopJumpDirectionEnum.Up: newPosition = set1; break;
					case LoopJumpDirectionEnum.Down: newPosition = set3; break;
					default: newPosition = d1 < d2 ? (d1 < d3 ? set1 : set3) : (d2 < d3 ? set2 : set3); break;
				}
			}
			else newPosition = PositionBefore(dataIndex) + offset;
			if (useSpacing) newPosition -= spacing;
			newPosition = Mathf.Clamp(newPosition, 0f, ScrollSize);
			if (_tween != null) { StopCoroutine(_tween); _tween = null; }
			if (newPosition == _scrollPosition) { jumpComplete?.Invoke(); return; }
			if (tweenType == TweenType.immediate || tweenTime <= 0f || !gameObject.activeInHierarchy)
			{
				ScrollPosition = newPosition;
				jumpComplete?.Invoke();
				return;
			}
			_tween = StartCoroutine(TweenPosition(tweenType, tweenTime, _scrollPosition, newPosition, jumpComplete));
		}

		// jumps to the cell under the watch offset of the view
		public void Snap()
		{
			if (NumberOfCells == 0) return;
			ScrollRect.velocity = Vector2.zero;
			int cellIndex = GetCellViewIndexAtPosition(ScrollPosition + ScrollRectSize * Mathf.Clamp01(snapWatchOffset));
			JumpToDataIndex(cellIndex % NumberOfCells, snapJumpToOffset, snapCellCenterOffset, snapUseCellSpacing, snapTweenType, snapTweenTime);
		}

		IEnumerator TweenPosition(TweenType tweenType, float time, float start, float end, Action complete)
		{
			float t = 0f;
			while (t < time)
			{
				ScrollRect.velocity = Vector2.zero;
				ScrollPosition = Ease(tweenType, start, end, t / time);
				yield return null;
				t += Time.unscaledDeltaTime;
			}
			ScrollPosition = end;
			_tween = null;
			complete?.Invoke();
		}

		static float Ease(TweenType type, float start, float end, float v)
		{
			v = Mathf.Clamp01(v);
			switch (type)
			{
				case TweenType.spring: v = (Mathf.Sin(v * Mathf.PI * (0.2f + 2.5f * v * v * v)) * Mathf.Pow(1f - v, 2.2f) + v) * (1f + 1.2f * (1f - v)); break;
				case TweenType.easeInQuad: v = v * v; break;
				case TweenType.easeOutQuad: v = -v * (v - 2f); break;
				case TweenType.easeInOutQuad: v = v < 0.5f ? 2f * v * v : -1f + (4f - 2f * v) * v; break;
			}
			return start + (end - start) * v;
		}

		// the sizes of all cells (three sets of them when looping) and the size of the container
		void Resize()
		{
			RecycleAll();
			_sizes.Clear();
			_offsets.Clear();
			_cellCount = NumberOfCells;
			float offset = 0f;
			for (int set = 0; set < (loop ? 3 : 1); set++)
				for (int i = 0; i < _cellCount; i++)
				{
					float size = _delegate.GetCellViewSize(this, i) + (_sizes.Count == 0 ? 0f : spacing);
					_sizes.Add(size);
					offset += size;
					_offsets.Add(offset);
				}
			_lastScrollRectSize = ScrollRectSize;
			_container.SetSizeWithCurrentAnchors(Vertical ? RectTransform.Axis.Vertical : RectTransform.Axis.Horizontal, ContentSize);
			if (loop && _cellCount > 0)
			{
				_loopFirstScrollPosition = PositionBefore(_cellCount) + spacing * 0.5f;
				_loopLastScrollPosition = PositionBefore(_cellCount * 2) - ScrollRectSize + spacing * 0.5f;
				_loopFirstJumpTrigger = _loopFirstScrollPosition - ScrollRectSize;
				_loopLastJumpTrigger = _loopLastScrollPosition + ScrollRectSize;
			}
		}

		// where a cell starts, from the start of the content
		float PositionBefore(int cellIndex)
		{
			if (_offsets.Count == 0 || cellIndex <= 0) return PadBefore;
			if (cellIndex < _offsets.Count) return _offsets[cellIndex - 1] + spacing + PadBefore;
			return _offsets[_offsets.Count - 1] + PadBefore;
		}

		void OnScrollRectValueChanged(Vector2 value)
		{
			if (_settingPosition) return;
			_scrollPosition = Mathf.Clamp(Vertical ? (1f - value.y) * ScrollSize : value.x * ScrollSize, 0f, ScrollSize);
			AfterScroll();
		}

		// moves the view to a scroll position: the ScrollRect and the container follow, the cells in view are made
		void SetPosition(float position)
		{
			_scrollPosition = Mathf.Clamp(position, 0f, ScrollSize);
			float size = ScrollSize;
			_settingPosition = true;
			if (Vertical) ScrollRect.verticalNormalizedPosition = size > 0f ? 1f - _scrollPosition / size : 1f;
			else ScrollRect.horizontalNormalizedPosition = size > 0f ? _scrollPosition / size : 0f;
			_settingPosition = false;
			AfterScroll();
		}

		void AfterScroll()
		{
			if (loop && _cellCount > 0)
			{
				if (_scrollPosition < _loopFirstJumpTrigger) { SetPosition(_loopLastScrollPosition - (_loopFirstJumpTrigger - _scrollPosition)); return; }
				if (_scrollPosition > _loopLastJumpTrigger) { SetPosition(_loopFirstScrollPosition + (_scrollPosition - _loopLastJumpTrigger)); return; }
			}
			_container.anchoredPosition = Vertical ? new Vector2(0f, _scrollPosition) : new Vector2(-_scrollPosition, 0f);
			RefreshActive();
		}

		// the cells from the start to the end of the view are active; the others go back to the recycled ones
		void RefreshActive()
		{
			if (_delegate == null || _offsets.Count == 0) { RecycleAll(); return; }
			int start = GetCellViewIndexAtPosition(_scrollPosition), end = GetCellViewIndexAtPosition(_scrollPosition + ScrollRectSize);
			for (int i = _activeCellViews.Count - 1; i >= 0; i--)
			{
				var cell = _activeCellViews[i];
				if (cell == null) _activeCellViews.RemoveAt(i);
				else if (cell.cellIndex < start || cell.cellIndex > end) { _activeCellViews.RemoveAt(i); Recycle(cell); }
			}
			for (int cellIndex = start; cellIndex <= end; cellIndex++)
			{
				int at = 0;
				while (at < _activeCellViews.Count && _activeCellViews[at].cellIndex < cellIndex) at++;
				if (at < _activeCellViews.Count && _activeCellViews[at].cellIndex == cellIndex) continue;
				int dataIndex = cellIndex % _cellCount;
				var cell = _delegate.GetCellView(this, dataIndex, cellIndex);
				if (cell == null) continue;
				cell.cellIndex = cellIndex;
				cell.dataIndex = dataIndex;
				cell.active = true;
				cell.transform.SetParent(_container, false);
				cell.transform.localScale = Vector3.one;
				_activeCellViews.Insert(at, cell);
				cell.gameObject.SetActive(true);
			}
			for (int i = 0; i < _activeCellViews.Count; i++)
			{
				_activeCellViews[i].transform.SetSiblingIndex(i);
				Place(_activeCellViews[i]);
			}
		}

		// the cell's rect across the container, at its place along it
		void Place(EnhancedScrollerCellView cell)
		{
			// Cells are placed here by setting their rects directly. The library instead lets the
			// container's layout group stack the cells after a padder element sized to the space
			// before them.
			var rt = cell.GetComponent<RectTransform>();
			if (rt == null) return;
			float start = PositionBefore(cell.cellIndex), size = _sizes[cell.cellIndex] - (cell.cellIndex == 0 ? 0f : spacing);
			if (Vertical)
			{
				rt.anchorMin = new Vector2(0f, 1f);
				rt.anchorMax = Vector2.one;
				rt.pivot = new Vector2(0.5f, 1f);
				rt.sizeDelta = new Vector2(-(padding.left + padding.right), size);
				rt.anchoredPosition = new Vector2((padding.left - padding.right) * 0.5f, -start);
			}
			else
			{
				rt.anchorMin = Vector2.zero;
				rt.anchorMax = new Vector2(0f, 1f);
				rt.pivot = new Vector2(0f, 0.5f);
				rt.sizeDelta = new Vector2(size, -(padding.top + padding.bottom));
				rt.anchoredPosition = new Vector2(start, (padding.bottom - padding.top) * 0.5f);
			}
		}

		void Recycle(EnhancedScrollerCellView cell)
		{
			cell.active = false;
			cell.transform.SetParent(_recycledContainer, false);
			_recycled.Add(cell);
		}

		void RecycleAll()
		{
			for (int i = 0; i < _activeCellViews.Count; i++) if (_activeCellViews[i] != null) Recycle(_activeCellViews[i]);
			_activeCellViews.Clear();
		}
	}
}
