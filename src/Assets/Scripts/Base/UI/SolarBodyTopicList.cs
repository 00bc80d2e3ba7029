/*
 * Makes on-screen labels for the sun, planets, moons, dwarfs and comets, and files each label
 * under a group keyed by body id. A label is active when its group is enabled, its body is forced
 * on, or its body is hovered or selected. Selection events only set a pending flag. LateUpdate
 * applies the change once, before the base class runs. CreateTopics must run before EnableType or
 * DisableAll, because those methods index into types.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SolarBodyTopicList : ScreenTopicList
{
	/// <summary>
	/// The enum values index the types array, so their order fixes each group's slot.
	/// </summary>
	public enum Type{Sun, Planets, Moons, Dwarfs, Comets};

	[Serializable]
	public class SolarTopicsType{
		public string name;
		public List<int> keys = new List<int>();
		public List<ScreenTopic> topics = new List<ScreenTopic>();
		public bool enabled = false;

		public void Add(int key, ScreenTopic topic){
			// A key that is already in the group is ignored, so the group keeps its first topic
			// for that body.
			if (keys.IndexOf (key) != -1)
				return;

			topics.Add (topic);
			keys.Add (key);
		}

		public void Clear(){
			topics.Clear ();
			keys.Clear ();

			// Clearing a group also disables it, so groups start hidden after every rebuild.
			enabled = false;
		}
	}

	public TextMeshPro topicPrefabDwarf;
	public float sizeOnScreenDwarf = 0.008f;

	public SolarTopicsType[] types;

	public Color colorSel;
	public Color colorOver;

	/// <summary>
	/// Holds the forced set as it was at the last applied update, so that bodies dropped from
	/// forcedBodies can be checked again.
	/// </summary>
	public List<SolarBody> forcedBodiesLast = new List<SolarBody>();
	public List<SolarBody> forcedBodies = new List<SolarBody>();

	/// <summary>
	/// These are snapshots of the selection taken in LateUpdate, not live values.
	/// </summary>
	SolarBody bodyOver;
	SolarBody bodySel;

	public override void ClearTopics(){

		foreach(Type t in System.Enum.GetValues(typeof(SolarBodyTopicList.Type))){
			if (types [(int)t] == null)
				continue;
			types [(int)t].Clear ();
		}

		forcedBodiesLast.Clear ();
		forcedBodies.Clear ();

		base.ClearTopics ();
	}

	public override void CreateTopics(){

		ClearTopics ();

		if (types == null) {
			// The array is sized to the number of Type values. Each slot is then created if it is
			// empty and named after its enum value.
			types = new SolarTopicsType[System.Enum.GetValues (typeof(SolarBodyTopicList.Type)).Length];
		}

		foreach (Type t in System.Enum.GetValues(typeof(SolarBodyTopicList.Type))) {
			if (types [(int)t] == null)
				types [(int)t] = new SolarTopicsType ();
			types[(int)t].name = t.ToString();
		}

		SolarBody body;
		ScreenTopic topic;

		body = Control.A.solarSystem.Sun;
		// A null prefab is passed for every group except dwarfs, which get their own prefab and
		// screen size.
		topic = Add (body, null);
		types [(int)Type.Sun].Add (body.id,topic);
			
		//Planets
		foreach (SolarBody b in Control.A.solarSystem.Planets) {
			topic = Add (b, null);
			types [(int)Type.Planets].Add (b.id,topic);
		}

		//Planets Moons
		foreach (SolarBody b in Control.A.solarSystem.Planets) {
			// Moons are gathered from each planet's PlanetSystem.
			foreach(SolarBody mb in b.PlanetSystem){
				topic = Add (mb, null);
				types [(int)Type.Moons].Add (mb.id,topic);
			}
		}

		//Dwarfs
		foreach (SolarBody b in Control.A.solarSystem.Dwarfs) {
			topic = Add (b, topicPrefabDwarf, sizeOnScreenDwarf);
			types [(int)Type.Dwarfs].Add (b.id,topic);
		}

		//Comets
		foreach (SolarBody b in Control.A.solarSystem.Comets) {
			topic = Add (b, null);
			types [(int)Type.Comets].Add (b.id,topic);
		}

		// Every label starts inactive. Nothing shows until a group is enabled or a body is forced,
		// hovered or selected.
		foreach(ScreenTopic t in topics){
			SetActive (t, false);
		}

		base.CreateTopics ();
	}

	bool updateSelectionPending;

	protected override void OnEnable(){
		base.OnEnable ();
	
		// Removing the handler before adding it keeps a single subscription even if OnEnable runs
		// more than once.
		Control.A.solarSystem.Selection.bodySel.change -= UpdateSelection;
		Control.A.solarSystem.Selection.bodySel.change += UpdateSelection;

		Control.A.solarSystem.Selection.bodyOver.change -= UpdateSelection;
		Control.A.solarSystem.Selection.bodyOver.change += UpdateSelection;
	}

	protected override void OnDisable(){
		base.OnDisable ();

		Control.A.solarSystem.Selection.bodySel.change -= UpdateSelection;
		Control.A.solarSystem.Selection.bodyOver.change -= UpdateSelection;
	}

	void UpdateSelection(){
		// Several events in one frame become a single pass in LateUpdate.
		updateSelectionPending = true;
	}

	protected override void LateUpdate(){

		if (updateSelectionPending) {
			// The previous hover and selection are restored to their base colour and zero offsets.
			// Their visibility is then checked against the new bodyOver and bodySel, so a body
			// that stays selected stays visible. For example, if the hover moves from body A to
			// body B, A's label stays visible only if its group is enabled or it is forced.
			SolarBody bodyOverLast = bodyOver;
			SolarBody bodySelLast = bodySel;

			bodyOver = Control.A.solarSystem.Selection.bodyOver.v;
			bodySel = Control.A.solarSystem.Selection.bodySel.v;

			if (bodyOverLast != null) {
				ScreenTopic t = GetTopic (bodyOverLast.id);
				if (t != null) {
					t.defOffset = 0f;
					t.minOffset = 0f;
					t.T.color = t.color;
					t.active = CheckIfBodyShouldBeEnabled (bodyOverLast);
				}
			}
			if (bodySelLast != null) {
				ScreenTopic t = GetTopic (bodySelLast.id);
				if (t != null) {
					t.defOffset = 0f;
					t.minOffset = 0f;
					t.T.color = t.color;
					t.active = CheckIfBodyShouldBeEnabled (bodySelLast);
				}
			}

			// Bodies forced last time are checked again first. The list is then rebuilt from the
			// current forced set, and each of those labels is switched on.
			foreach(SolarBody b in forcedBodiesLast){
				ScreenTopic t = GetTopic (b.id);
				if (t != null)
					t.active = CheckIfBodyShouldBeEnabled (b);
			}
			forcedBodiesLast.Clear ();

			foreach(SolarBody b in forcedBodies){
				forcedBodiesLast.Add (b);
				ScreenTopic t = GetTopic(b.id);
				if (t != null)
					t.active = true;
			}

			ScreenTopic topicOver = null;
			ScreenTopic topicSel = null;

			if (bodyOver != null)
				topicOver = GetTopic (bodyOver.id);
			if (bodySel != null)
				topicSel = GetTopic (bodySel.id);

			if (topicSel != null) {
				topicSel.active = true;
				// A label that is both selected and hovered takes the hover colour.
				topicSel.T.color = (topicOver == topicSel) ? colorOver : colorSel;
				topicSel.minOffset = 0.03f;
			} 
			// This skips the label already handled as selected, so its colour is not overwritten.
			if (topicOver != null && topicOver != topicSel) {
				topicOver.active = true;
				topicOver.T.color = colorOver;
				topicOver.minOffset = 0.03f;
			}

			updateSelectionPending = false;
		}

		base.LateUpdate ();
	} 

	public override void SetTopicColor(ScreenTopic topic, Color color){

		// While a label is hovered or selected, only its stored base colour changes. The text
		// keeps its highlight until LateUpdate restores t.color.
		if(bodyOver != null && bodyOver.id == topic.key){
			topic.color = color; 
			return;
		}
		if(bodySel != null && bodySel.id == topic.key){
			topic.color = color; 
			return;
		}

		topic.color = color;
		topic.T.color = color; 
	}

	public void EnableType(Type type, bool enable){
		SolarTopicsType _types = types [(int)type];

		// Nothing happens if the state is unchanged. Otherwise every label in the group is flipped
		// and a refresh is queued. The refresh turns hovered, selected or forced labels back on if
		// their group was just disabled.
		if (_types.enabled == enable)
			return;

		_types.enabled = enable;
		foreach (ScreenTopic t in _types.topics) {
			t.active = enable;
		}
		UpdateSelection ();
	}

	public void ForceEnableBody(SolarBody body, bool enable){
		// The forced set changes only when membership actually changes, and each change queues a
		// refresh.
		int i = forcedBodies.IndexOf (body);
		if (enable && i == -1) {
			forcedBodies.Add (body);
			updateSelectionPending = true;
			return;
		}
		if (!enable && i != -1) {
			forcedBodies.RemoveAt (i);
			updateSelectionPending = true;
		}
	}

	public void DisableAll(){
		
		// Labels are hidden through their game objects as well as their flags. The groups and
		// forced lists are reset, but the current hover and selection are kept.
		foreach (ScreenTopic t in topics) {
			t.gameObject.SetActive (false);
			t.active = false;
		}

		foreach(Type type in System.Enum.GetValues(typeof(SolarBodyTopicList.Type))){
			types [(int)type].enabled = false;
		}

		forcedBodies.Clear ();
		forcedBodiesLast.Clear ();
	}

	bool CheckIfBodyShouldBeEnabled(SolarBody body){
		// A body in several groups is shown if any one of those groups is enabled.
		foreach(Type type in System.Enum.GetValues(typeof(SolarBodyTopicList.Type))){
			SolarTopicsType _type = types [(int)type];
			if(_type.keys.IndexOf(body.id) != -1 && _type.enabled)
				return true;
		}
		if (forcedBodies.IndexOf (body) != -1)
			return true;

		if (body == bodyOver || body == bodySel)
			return true;

		return false;
	}
}
