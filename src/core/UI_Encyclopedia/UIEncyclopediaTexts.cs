/*
 * Fills a scroll list with localized encyclopedia sections for the selected solar body. Heading
 * and paragraph text elements are reused through pools. Clear deactivates the current elements and
 * moves them to the pools. The add methods take pooled elements first and place each one last, so
 * the screen order matches the call order. Content is rebuilt on every language change and every
 * change of the selected body.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using I2.Loc;

public class UIEncyclopediaTexts : MonoBehaviour
{
	public TextMeshProUGUI prefabTopic;
	public TextMeshProUGUI prefabText;
	
	public ScrollRect scrollRect;
	
	/// <summary>
	/// The pools hold inactive elements that are ready for reuse. The topics and texts lists hold
	/// the ones currently shown.
	/// </summary>
	List<TextMeshProUGUI> topicsPool = new List<TextMeshProUGUI>();
	List<TextMeshProUGUI> textsPool = new List<TextMeshProUGUI>();

	List<TextMeshProUGUI> topics = new List<TextMeshProUGUI>();
	List<TextMeshProUGUI> texts = new List<TextMeshProUGUI>();

	void OnEnable() {
		LocalizationManager.OnLocalizeEvent -= UpdateTextsAndLocalization;
		LocalizationManager.OnLocalizeEvent += UpdateTextsAndLocalization;

		ControlSSS3.A.view_planetSystem.body.change -= UpdateTextsAndLocalization;
		ControlSSS3.A.view_planetSystem.body.change += UpdateTextsAndLocalization;
		UpdateTextsAndLocalization();
	}

	void OnDisable() {
		LocalizationManager.OnLocalizeEvent -= UpdateTextsAndLocalization;
		ControlSSS3.A.view_planetSystem.body.change -= UpdateTextsAndLocalization;
	}

	protected void Clear() {
		foreach( TextMeshProUGUI t in topics ) {
			t.gameObject.SetActive( false );
			t.name = "T_Topic[Empty]";
			topicsPool.Add( t );
		}
		topics.Clear();

		foreach( TextMeshProUGUI t in texts ) {
			t.gameObject.SetActive( false );
			t.name = "T_Text[Empty]";
			textsPool.Add( t );
		}
		texts.Clear();
	}
	
	protected void AddTopic(string t) {
		TextMeshProUGUI tmp = null;
		if( topicsPool.Count > 0 ) {
			// Reuses the oldest pooled element, and instantiates under this object only when the
			// pool is empty.
			tmp = topicsPool[0];
			topicsPool.RemoveAt( 0 ); 
		} else {
			tmp = (TextMeshProUGUI)Instantiate( prefabTopic );
			tmp.transform.SetParent( transform, false );
		}

		topics.Add( tmp );
		
		tmp.name = "T_Topic";
		// Moving the element to the end keeps reused elements in the order they are added.
		tmp.transform.SetAsLastSibling();
		tmp.gameObject.SetActive( true );
		tmp.text = t;
	}
	
	protected void AddText(string t) {
		
		TextMeshProUGUI tmp = null;
		if( textsPool.Count > 0 ) {
			tmp = textsPool[0];
			textsPool.RemoveAt( 0 ); 
		} else {
			tmp = (TextMeshProUGUI)Instantiate( prefabText );
			tmp.transform.SetParent( transform, false );
		}

		texts.Add( tmp );
		
		tmp.name = "T_Text";
		tmp.transform.SetAsLastSibling();
		tmp.gameObject.SetActive( true );
		tmp.text = t;
	}
	
	protected virtual void UpdateTextsAndLocalization() {
		Clear ();

		// With no body selected, the list stays empty after Clear.
		SolarBody body = ControlSSS3.A.view_planetSystem.body.v;
		
		if (body == null) return;
		
		int i = 0;
		do {
			// Sections are read from indexed keys under the lowercase body name. The first index
			// with no topic ends the list, and at most 51 sections (0 to 50) are read.
			string key = "enc_planet_basics/"+ body.name.ToLower()+"/array" + i;
			
			string topic = string.Empty;
			if (!I2.Loc.LocalizationManager.TryGetTranslation (key + "/topic", out topic)) break;

			// Only the first letter is capitalized, and a one-character topic is left as it is.
			if (topic != string.Empty && topic.Length > 1) topic = char.ToUpper (topic [0]) + topic.Substring (1);
			string text = I2.Loc.LocalizationManager.GetTranslation (key + "/text");

			// The first section is shown without a heading, and later sections get their topic as
			// a heading.
			if (i > 0) AddTopic (topic);
			AddText (text);
			
			i++;
		} while( i <= 50 );
		
		// A value of 1 scrolls the view back to the top after a rebuild.
		scrollRect.verticalNormalizedPosition = 1;
	}
	
	
}
