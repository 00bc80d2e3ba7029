/*
 * Keeps an ordered list of active topic labels under a VerticalLayoutGroup. Hidden labels are
 * recycled through a pool: ClearTopics deactivates the labels and pools them, and
 * MasterClearTopics destroys both lists. UpdateValue highlights the topic whose equal share of the
 * 0 to 1 range holds the zoombar value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ControlUI_Zoombar_TopicList : MonoBehaviour {
	public ControlUI_Zoombar_Topic topicPrefab;

	public List<ControlUI_Zoombar_Topic> topics = new List<ControlUI_Zoombar_Topic>();

	public List<ControlUI_Zoombar_Topic> topicsPool = new List<ControlUI_Zoombar_Topic>();

	public float spacing {
		get { return GetComponent<VerticalLayoutGroup>().spacing; }
		set { GetComponent<VerticalLayoutGroup>().spacing = value; }
	}


	//--- CONTROL ---

	public ControlUI_Zoombar_Topic AddTopicLocalized (string localizedPath) {
		ControlUI_Zoombar_Topic topic = AddTopicBase();
		// The object is named after the last path segment, so "basics/dirs/north" becomes
		// "Topic_north".
		string[] s = localizedPath.Split('/');
		topic.name = "Topic_"+ s[s.Length-1];
		topic.SetTextLocalized(localizedPath);
		return topic;
	}
	public ControlUI_Zoombar_Topic AddTopic (string text) {
		ControlUI_Zoombar_Topic topic = AddTopicBase();
		topic.name = "Topic_"+ text;
		topic.SetText(text);
		return topic;
	}

	public ControlUI_Zoombar_Topic AddTopicBase () {
		ControlUI_Zoombar_Topic item = null;
		// A pooled label is reused first, and a new instance is made only when the pool is empty.
		if (topicsPool.Count > 0) {
			item = topicsPool[0];
			topicsPool.RemoveAt(0); //FIFO
		} else {
			item = Instantiate(topicPrefab) as ControlUI_Zoombar_Topic;
			// Passing false keeps the prefab's local layout values under this parent.
			item.transform.SetParent(transform, false);
		}
		item.gameObject.SetActive(true);
		// Moving the label to the last sibling keeps its layout order the same as its order in
		// topics.
		item.transform.SetAsLastSibling();
		topics.Add(item);

		return item;
	}

	public void ClearTopics () {
		foreach(ControlUI_Zoombar_Topic item in topics) {
			item.name = "EmptyTopic";
			item.gameObject.SetActive(false);
			topicsPool.Add(item);
		}
		topics.Clear();
	}

	public void MasterClearTopics () {
		for(int i=0; i<topics.Count; i++) {
			DestroyImmediate(topics[i].gameObject);
		}
		for(int i=0; i<topicsPool.Count; i++) {
			DestroyImmediate(topicsPool[i].gameObject);
		}
		topics.Clear();
		topicsPool.Clear();
	}

	public void UpdateValue (ControlUI_Zoombar zoombar) {
		// Each topic owns a slice of width 1/Count. With 4 topics, s is 0.25, so 0.6 selects index
		// 2 and 1.0 selects index 3. The first topic also takes values below 0 and the last takes
		// values of 1 or more. An empty list skips the loop.
		float s = (1.0f / (float)(topics.Count));
		for (int i=0; i<topics.Count; i++) {
			topics[i].sel = (zoombar.value.v >= (s*i) || i == 0) && (zoombar.value.v < (s*(i+1)) || i == topics.Count-1);
		}
	}

	
}
