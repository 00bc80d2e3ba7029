/*
 * A search-result button showing a target's main name, type and alternative names; the alternative
 * line is hidden when there are none. A click passes the cell itself to onClickSelf.
 */
using UnityEngine;
using UnityEngine.UI;

using DrariFen;

using TMPro;

namespace DrariFen.SSS3.UI.Screens.Components.Search.Input {
	[RequireComponent(typeof(LayoutElement))]
	public class Cell : DrariFen.UI.UIButton {
		[SerializeField]
		TextMeshProUGUI topic;
		[SerializeField]
		TextMeshProUGUI textType;
		[SerializeField]
		TextMeshProUGUI textAltNames;
		LayoutElement _layoutElement;
		/// <summary>
		/// Looked up once and cached. RequireComponent guarantees one exists, and the search list
		/// sets row heights through it.
		/// </summary>
		public LayoutElement layoutElement { 
			get {
				if (_layoutElement == null) {
					_layoutElement = GetComponent<LayoutElement>();
				}
				return _layoutElement;
			}
		}
		public DrariFen.UI.SearchNames.SearchTarget target;
		public System.Action<Cell> onClickSelf;
		void Awake() {
			onClick += OnClick;
		}
		void OnClick() {
			if (onClickSelf != null) {
				onClickSelf(this);
			}
		}
		/// <summary>
		/// Reuses one target instance per cell, creating it on the first call, and fills it from
		/// the given target before updating the three labels.
		/// </summary>
		public void SetTarget(DrariFen.UI.SearchNames.SearchTarget _target) {
			if (target == null) {
				target = new DrariFen.UI.SearchNames.SearchTarget();
			}
			target.CopyFrom(_target);
			string txtTopic = target.GetNameMain();
			string txtAltNames = target.GetNameAlt();
			string txtType = target.GetNameType();
			topic.text = txtTopic;
			if (!(string.IsNullOrEmpty(txtAltNames))) {
				textAltNames.gameObject.SetActive(true);
				textAltNames.text = txtAltNames;
			}
			else {
				textAltNames.gameObject.SetActive(false);
			}
			textType.text = txtType;
		}
	}
}
