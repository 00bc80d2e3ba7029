/*
 * Scroller cell that shows the localized topic of its Data.Cell. LateUpdate re-reads the topic
 * every frame so language changes show up. The object takes the topic as its name while active and
 * is renamed EmptyCell when disabled.
 */
using UnityEngine;
using TMPro;

namespace DrariFen.SSS3.UI.Screens.Components.Search.Panels
{
	public class CellText : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView
	{
		public TextMeshProUGUI topic;
		[System.NonSerialized]
		public Data.Cell data;

		public virtual void Set(Data.Cell _data)
		{
			data = _data;
			UpdateData();
		}

		private void LateUpdate()
		{
			UpdateData();
		}

		protected virtual void UpdateData()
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
