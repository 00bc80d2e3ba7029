/*
 * Title row of the search scroller. It refreshes the localized topic and object name every frame
 * like CellText, but UpdateData cannot be overridden and there is no button behaviour.
 */
using UnityEngine;
using TMPro;

namespace DrariFen.SSS3.UI.Screens.Components.Search.Panels
{
	public class CellTitle : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView
	{
		public TextMeshProUGUI topic;
		protected Data.Cell data;

		public void Set(Data.Cell _data)
		{
			data = _data;
			UpdateData();
		}

		private void LateUpdate()
		{
			UpdateData();
		}

		private void UpdateData()
		{
			string topicString = data.GetLocalizedTopic();
			topic.text = topicString;
			this.gameObject.name = topicString;
		}

		private void OnDisable()
		{
			this.gameObject.name = "EmptyCell";
		}
	}
}
