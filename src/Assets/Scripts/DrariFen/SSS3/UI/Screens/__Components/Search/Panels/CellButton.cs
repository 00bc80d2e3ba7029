/*
 * Makes a search result cell clickable. A click forwards to the cell data's TriggerAction, and
 * each data refresh copies data.selected into the button's selected state. The button component is
 * looked up lazily in each entry point, so whichever runs first finds it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrariFen.SSS3.UI.Screens.Components.Search.Panels
{
	[RequireComponent(typeof(DrariFen.UI.UIButton))]
	public class CellButton : CellText
	{
		private DrariFen.UI.UIButton button;

		private void Awake()
		{
			if (button == null)
			{
				button = this.GetComponent<DrariFen.UI.UIButton>();
			}
			button.onClick += OnClick;
		}

		public override void Set(Data.Cell _data)
		{
			if (button == null)
			{
				button = this.GetComponent<DrariFen.UI.UIButton>();
			}
			// Resets hover and pressed states so a scroller cell reused for other data does not
			// keep them.
			button.over.v = false;
			button.down.v = false;
			base.Set(_data);
		}

		protected override void UpdateData()
		{
			if (button == null)
			{
				button = this.GetComponent<DrariFen.UI.UIButton>();
			}
			// UpdateStatObjects runs only when the selection actually changes, not on every
			// LateUpdate refresh.
			if (button.sel.v != data.selected)
			{
				button.sel.v = data.selected;
				button.UpdateStatObjects();
			}
			base.UpdateData();
		}

		private void OnClick()
		{
			if (data != null)
			{
				data.TriggerAction();
			}
		}
	}
}
