/*
 * Places TextMeshPro labels (ScreenTopic) in the world and keeps them readable on screen.
 * ScreenTopicList holds the labels in parallel topics/keys lists and anchors each to a local
 * point, a transform or a SolarBody. Each LateUpdate it moves visible labels to their anchors,
 * offsetting body labels below the model, and marks the view pending. The base class then calls
 * UpdateOnChange, which rescales and rotates the labels. ScreenTopicListPool recycles deactivated
 * labels from a pre-built pool instead of destroying them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using I2.Loc;

/// <summary>
/// Per-label state. active is the requested visibility, while activeReal also hides the label when
/// its text is fully transparent, its anchor transform is inactive, or its body is hidden.
/// </summary>
[RequireComponent(typeof(TextMeshPro))]
public class ScreenTopic : MonoBehaviour {
	public TextMeshPro T = null;
	public bool active = true;
	/// <summary>
	/// With -1 the label is unkeyed and can never be found by key lookup.
	/// </summary>
	public int key = -1;
	public Vector3 snapToPosition = Vector3.zero;
	public Transform snapToTransform = null;
	public SolarBody snapToBody = null;
	public float sizeOnScreen = 0.01f;
	/// <summary>
	/// Set when the label is created, moved or reactivated; it forces a rescale in
	/// UpdatePositionsAndScale, which clears it.
	/// </summary>
	public bool update = false;
	/// <summary>
	/// Per-pass distance cache; -1 means not yet measured in the current pass.
	/// </summary>
	public float dist;
	public TextMeshPro prefab = null;
	public UnityEngine.Color color;
	public BoxCollider collider = null;
	/// <summary>
	/// Downward screen offsets. For body labels defOffset is added beyond the model's edge and
	/// minOffset is a floor; for other anchors the larger of the two is used.
	/// </summary>
	public float defOffset = 0;
	public float minOffset = 0;
	/// <summary>
	/// Non-empty means the text comes from I2 localization and is refreshed on every
	/// OnLocalizeEvent.
	/// </summary>
	public string localizationPath = "";
	public bool activeReal() {
		if (!active)
			return false;
		if (T.color.a <= 0)
			return false;
		if (snapToTransform != null && !snapToTransform.gameObject.activeSelf)
			return false;
		if (snapToBody != null && snapToBody.hideBody.v)
			return false;
		return true;
	}
	/// <summary>
	/// The component is added to the clone, not the prefab. The prefab color is stored so that
	/// opacity and reset operate relative to it.
	/// </summary>
	public static ScreenTopic Create(int _key, TextMeshPro _prefab) {
		TextMeshPro t = Instantiate(_prefab);
		ScreenTopic S = t.gameObject.AddComponent< ScreenTopic >();
		S.T = t;
		S.prefab = _prefab;
		S.key = _key;
		S.update = true;
		S.collider = S.GetComponent< BoxCollider >();
		S.color = _prefab.color;
		S.gameObject.name = "EmptyTopic";
		return S;
	}
	public void SetText(string text) {
		// Dropping the localization subscription stops a later language change from overwriting
		// plain text.
		if (localizationPath != "") {
			localizationPath = "";
			LocalizationManager.OnLocalizeEvent -= UpdateLocalizedText;
		}
		T.text = text;
		// For example, key 5 and text "Moon" give "Topic[5]_Moon"; key -1 gives "Topic_Moon".
		name = "Topic"+(key == -1 ? "_" : "["+key+"]_")+text;
	}
	public void SetLocalizedText(string _localizationPath) {
		localizationPath = _localizationPath;
		// If the label is inactive, OnEnable subscribes and translates later, when it becomes
		// enabled.
		if (isActiveAndEnabled)
			OnEnable();
		// The object name uses the last path segment, so "A/B" yields "B".
		string[] sp = _localizationPath.Split(new char[] { '/' });
		name = "Topic"+(key == -1 ? "_" : "["+key+"]_")+sp[sp.Length - 1];
	}
	private void OnEnable() {
		if (localizationPath != "") {
			// Removing before adding prevents a double subscription when this runs repeatedly.
			LocalizationManager.OnLocalizeEvent -= UpdateLocalizedText;
			LocalizationManager.OnLocalizeEvent += UpdateLocalizedText;
			if (isActiveAndEnabled)
				UpdateLocalizedText();
		}
	}
	private void OnDisable() {
		if (localizationPath != "")
			LocalizationManager.OnLocalizeEvent -= UpdateLocalizedText;
	}
	private void UpdateLocalizedText() {
		T.text = I2.Loc.LocalizationManager.GetTranslation(localizationPath);
	}
}

/// <summary>
/// Owns a set of labels and drives their placement, scale and rotation.
/// </summary>
public class ScreenTopicList : ObjectViewUpdater {
	public TextMeshPro topicPrefab = null;
	/// <summary>
	/// In Normalized mode each label is pushed to this distance along its local direction and
	/// scaled with a single shared factor.
	/// </summary>
	public float normalizedDistance = 100f;
	public float sizeOnScreen = 0.01f;
	public PositionType positionType = PositionType.Normalized;
	public RotationUpdateType rotationUpdateType = RotationUpdateType.OnStart;
	public ScaleUpdateType scaleUpdateType = ScaleUpdateType.OnStart;
	protected bool majorUpdate = true;
	/// <summary>
	/// topics[i] and keys[i] describe the same label; every add and remove updates both at the same
	/// index.
	/// </summary>
	public List<ScreenTopic> topics = new List<ScreenTopic>();
	public List<int> keys = new List<int>();
	protected bool isActive = true;
	public enum PositionType {
		Manual,
		Normalized
	}
	public enum RotationUpdateType {
		OnStart,
		PerFrame
	}
	public enum ScaleUpdateType {
		OnStart,
		PerFrame,
		PerFrameDistanceModifier
	}
	public virtual void CreateTopics() {
		majorUpdate = true;
		updatePending = true;
	}
	protected virtual void OnEnable() {
		if (Control.A.canvasScaler != null) {
			Control.A.canvasScaler.screenScale.change -= SetMajorUpdate;
			Control.A.canvasScaler.screenScale.change += SetMajorUpdate;
		}
		majorUpdate = true;
		updatePending = true;
	}
	protected virtual void OnDisable() {
		if (Control.A.canvasScaler != null)
			Control.A.canvasScaler.screenScale.change -= SetMajorUpdate;
	}
	public void SetMajorUpdate() {
		majorUpdate = true;
		updatePending = true;
	}
	public virtual void ClearTopics() {
		foreach (ScreenTopic S in topics)
			DestroyImmediate(S.gameObject);
		topics.Clear();
		keys.Clear();
	}
	protected virtual ScreenTopic GetOrCreateTopic(int key = -1, TextMeshPro prefab = null) {
		ScreenTopic S = null;
		// A known key reuses its label, while key -1 always creates a new one.
		if (key != -1 && keys.IndexOf(key) != -1) {
			S = topics[keys.IndexOf(key)];
		} else {
			S = ScreenTopic.Create(key, prefab != null ? prefab : topicPrefab);
			// The label is parented without keeping its world position, and it copies the layer so
			// the same cameras render it.
			S.transform.SetParent(transform, false);
			S.gameObject.layer = gameObject.layer;
			topics.Add(S);
			keys.Add(key);
		}
		return S;
	}
	/// <summary>
	/// Adding with an existing key rewrites that label in place instead of adding another.
	/// </summary>
	public ScreenTopic Add(string text, Vector3 localPosition, int key = -1, TextMeshPro prefab = null, float? _sizeOnScreen = null) {
		ScreenTopic S = GetOrCreateTopic(key, prefab);
		S.sizeOnScreen = _sizeOnScreen != null ? (float)_sizeOnScreen : sizeOnScreen;
		S.SetText(text);
		S.snapToPosition = localPosition;
		updatePending = true;
		return S;
	}
	public ScreenTopic Add(string text, Transform snapToTransform, int key = -1, TextMeshPro prefab = null, float? _sizeOnScreen = null) {
		ScreenTopic S = GetOrCreateTopic(key, prefab);
		S.sizeOnScreen = _sizeOnScreen != null ? (float)_sizeOnScreen : sizeOnScreen;
		S.snapToTransform = snapToTransform;
		S.SetText(text);
		updatePending = true;
		return S;
	}
	/// <summary>
	/// Labels are keyed by Body.id, so adding the same body again reuses its label.
	/// </summary>
	public ScreenTopic Add(SolarBody Body, TextMeshPro prefab = null, float? _sizeOnScreen = null) {
		ScreenTopic S = GetOrCreateTopic(Body.id, prefab);
		S.sizeOnScreen = _sizeOnScreen != null ? (float)_sizeOnScreen : sizeOnScreen;
		S.snapToTransform = Body.transform;
		S.snapToBody = Body;
		string path = Control.A.solarSystem.GetBodyTopic_LocalizedPath(Body);
		// An empty localized path falls back to the body's object name as plain text.
		if (path != string.Empty)
			S.SetLocalizedText(path);
		else
			S.SetText(Body.name);
		updatePending = true;
		return S;
	}
	public virtual void ClearKey(int key) {
		int i = keys.IndexOf(key);
		if (i == -1)
			return;
		ScreenTopic S = topics[i];
		topics.RemoveAt(i);
		keys.RemoveAt(i);
		DestroyImmediate(S.gameObject);
	}
	protected override void LateUpdate() {
		foreach (ScreenTopic S in topics) {
			bool act = S.activeReal();
			// Keeps the GameObject's active state in step with activeReal; a label that reappears
			// is flagged for rescale.
			if (S.gameObject.activeSelf != act) {
				S.gameObject.SetActive(S.activeReal());
				if (act)
					S.update = true;
			}
			if (act) {
				// The label follows its anchor's layer so it renders with the same cameras.
				if (S.snapToTransform != null && S.gameObject.layer != S.snapToTransform.gameObject.layer)
					S.gameObject.layer = S.snapToTransform.gameObject.layer;
				Camera cam = camera;
				// The default position is snapToPosition mapped through this list's transform. It
				// is replaced by the anchor's world position when snapToTransform is set.
				Vector3 pos = transform.localToWorldMatrix.MultiplyPoint(S.snapToPosition);
				float defOffset = S.minOffset > S.defOffset ? S.minOffset : S.defOffset;
				if (S.snapToTransform != null) {
					pos = S.snapToTransform.position;
					if (S.snapToBody != null) {
						// Body labels use the body's own camera. Without an active one the label
						// is skipped and keeps its last position.
						cam = S.snapToBody.camera;
						if (cam == null || !cam.isActiveAndEnabled)
							continue;
						float dist = Vector3.Distance(S.snapToBody.transform.position, cam.transform.position);
						if (S.snapToBody.Model.gameObject.activeSelf) {
							// The model's radius-like scale is the mean of its lossy scale axes;
							// when the camera is closer than that, the label is not moved.
							float scale = (S.snapToBody.Model.transform.lossyScale.x + S.snapToBody.Model.transform.lossyScale.y + S.snapToBody.Model.transform.lossyScale.z) / 3f;
							if (dist < scale)
								continue;
							// perSize is the model's screen size relative to a quad of twice its
							// scale, widened by the border offset. defOffset is then added
							// relative to the current screen extent, and minOffset acts as a
							// floor. For example, sphereSize 0.1, quadSize 0.2 and defOffset 0.01
							// give perSize 0.5 + 0.01/0.05 = 0.7. The label then drops scale*0.7
							// along the camera's up axis.
							float sphereSize = CameraControl.CameraSphereSizePer(cam, dist, scale);
							float quadSize = CameraControl.CameraQuadSizePer(cam, dist) * scale * 2;
							float perSize = sphereSize / quadSize;
							if (S.snapToBody.ModelSphere != null)
								perSize *= 1 + S.snapToBody.ModelSphere.borderOffset;
							perSize += S.defOffset / (sphereSize * perSize);
							if ((sphereSize * perSize) < S.minOffset)
								perSize = S.minOffset / sphereSize;
							pos -= cam.transform.up * (scale * perSize);
							// Zeroing this stops the generic offset below from being applied on
							// top of the body offset.
							defOffset = 0;
						}
					}
				}
				// The generic offset for point or transform anchors, or for bodies whose model is
				// hidden, divides defOffset by the screen size of a unit sphere at that distance.
				if (defOffset > 0 && cam != null) {
					float dist = Vector3.Distance(pos, cam.transform.position);
					float sphereSize = CameraControl.CameraSphereSizePer(cam, dist, 1);
					pos -= cam.transform.up * (defOffset / sphereSize);
				}
				// A NaN position is never written, and update is set only when the label actually
				// moved.
				if (!float.IsNaN(pos.x) && S.transform.position != pos) {
					S.transform.position = pos;
					S.update = true;
				}
				// Any label needing work marks the base update as pending.
				if (S.update)
					updatePending = true;
			}
		}
		// The base runs last so the pending flag set above is consumed in the same frame.
		base.LateUpdate();
	}
	protected override void UpdateOnChange() {
		// Rescaling is skipped unless a major update, a per-frame mode or a flagged label requires
		// it.
		if (majorUpdate || rotationUpdateType == RotationUpdateType.PerFrame || scaleUpdateType == ScaleUpdateType.PerFrame || scaleUpdateType == ScaleUpdateType.PerFrameDistanceModifier || topics.Exists(t => t.update)) {
			UpdatePositionsAndScale();
		}
	}
	protected virtual void UpdatePositionsAndScale() {
		// Uses a field of view of 60 when there is no camera.
		float fieldOfView = camera != null ? camera.fieldOfView : 60;
		float baseScale = this.sizeOnScreen / CameraControl.CameraQuadSizePer(fieldOfView, normalizedDistance);
		// For example, a 1100-pixel-high screen with screen scale 1 gives gScale 550/1100 = 0.5.
		float gScale = (550f / Screen.height) * (Control.A.canvasScaler != null ? Control.A.canvasScaler.screenScale.v : 1);
		foreach (ScreenTopic S in topics)
			S.dist = -1f;
		foreach (ScreenTopic S in topics) {
			if (!S.activeReal())
				continue;
			Camera cam = camera;
			if (S.snapToBody != null)
				cam = S.snapToBody.camera;
			if (cam == null)
				continue;
			// A topic whose camera has a different field of view recomputes baseScale, and the new
			// value carries over to the following topics.
			if (fieldOfView != cam.fieldOfView) {
				fieldOfView = cam.fieldOfView;
				baseScale = this.sizeOnScreen / CameraControl.CameraQuadSizePer(fieldOfView, normalizedDistance);
			}
			if (positionType == PositionType.Normalized && (majorUpdate || S.update))
				S.transform.localPosition = S.transform.localPosition.normalized * normalizedDistance;
			switch (rotationUpdateType) {
				case RotationUpdateType.OnStart:
					if (majorUpdate || S.update)
						S.transform.localRotation = Quaternion.LookRotation(S.transform.localPosition, Vector3.up);
					break;
				case RotationUpdateType.PerFrame:
					S.transform.rotation = cam.transform.rotation;
					break;
				default:
					break;
			}
			switch (scaleUpdateType) {
				case ScaleUpdateType.OnStart:
					if (majorUpdate || S.update) {
						switch (positionType) {
							case PositionType.Manual:
								if (S.dist == -1f)
									S.dist = Vector3.Distance(cam.transform.position, S.transform.position);
								// Manual mode uses the list's sizeOnScreen with each label's own
								// distance; the per-frame modes below use each label's own
								// sizeOnScreen.
								S.gameObject.transform.localScale = Vector3.one * (this.sizeOnScreen / CameraControl.CameraQuadSizePer(fieldOfView, S.dist)) * gScale;
								break;
							case PositionType.Normalized:
								S.gameObject.transform.localScale = Vector3.one * baseScale * gScale;
								break;
							default:
								break;
						}
					}
					break;
				case ScaleUpdateType.PerFrame:
					if (S.dist == -1f)
						S.dist = Vector3.Distance(cam.transform.position, S.transform.position);
					S.gameObject.transform.localScale = Vector3.one * (S.sizeOnScreen / CameraControl.CameraQuadSizePer(fieldOfView, S.dist)) * gScale;
					break;
				case ScaleUpdateType.PerFrameDistanceModifier:
					if (S.dist == -1f)
						S.dist = Vector3.Distance(cam.transform.position, S.transform.position);
					S.gameObject.transform.localScale = Vector3.one * (S.sizeOnScreen / CameraControl.CameraQuadSizePer(fieldOfView, S.dist)) * gScale;
					break;
				default:
					break;
			}
			// update is cleared per label here; majorUpdate is cleared only after all labels are
			// processed.
			S.update = false;
		}
		majorUpdate = false;
	}
	/// <summary>
	/// Only the active flag of existing labels changes; LateUpdate then shows or hides them. Labels
	/// added later are not affected.
	/// </summary>
	public void SetActive(bool active) {
		if (isActive == active)
			return;
		isActive = active;
		foreach (ScreenTopic S in topics)
			SetActive(S, active);
	}
	public void SetActive(ScreenTopic topic, bool active) {
		if (topic != null)
			topic.active = active;
	}
	public void SetActive(int key, bool active) {
		SetActive(GetTopic(key), active);
	}
	public ScreenTopic GetTopic(int key) {
		int i = keys.IndexOf(key);
		if (i != -1)
			return topics[i];
		else
			return null;
	}
	public virtual void SetTopicOpacity(int key, float opacity) {
		ScreenTopic S = GetTopic(key);
		if (S != null)
			SetTopicOpacity(S, opacity);
	}
	/// <summary>
	/// Only alpha changes; the stored RGB is kept.
	/// </summary>
	public virtual void SetTopicOpacity(ScreenTopic topic, float opacity) {
		UnityEngine.Color color = topic.color;
		color.a = opacity;
		SetTopicColor(topic, color);
	}
	public virtual void SetTopicColor(int key, UnityEngine.Color color) {
		ScreenTopic S = GetTopic(key);
		if (S != null)
			SetTopicColor(S, color);
	}
	/// <summary>
	/// The stored color is also written, because it is the base for later opacity changes.
	/// </summary>
	public virtual void SetTopicColor(ScreenTopic topic, UnityEngine.Color color) {
		topic.color = color;
		topic.T.color = color;
	}
	public void ResetTopicColor(ScreenTopic topic) {
		topic.color = topic.prefab.color;
		topic.T.color = topic.prefab.color;
	}
	public void ResetTopicColor(int key) {
		ScreenTopic S = GetTopic(key);
		if (S != null)
			ResetTopicColor(S);
	}
	public void ResetTopicColor() {
		foreach (ScreenTopic S in topics)
			ResetTopicColor(S);
	}
}

/// <summary>
/// Pre-creates poolCount hidden, unkeyed labels and hands them out before instantiating new ones.
/// Cleared labels return to the pool instead of being destroyed.
/// </summary>
public class ScreenTopicListPool : ScreenTopicList {
	public int poolCount = 100;
	public List<ScreenTopic> poolTopics = new List<ScreenTopic>();
	/// <summary>
	/// The pool is built only if the list is empty, so labels already in poolTopics are kept.
	/// </summary>
	private void Awake() {
		if (poolTopics.Count == 0)
			CreatePool();
	}
	public void CreatePool() {
		for (int i = 0 ; i < poolCount ; i++) {
			ScreenTopic S = ScreenTopic.Create(-1, topicPrefab);
			S.transform.SetParent(transform, false);
			S.gameObject.layer = gameObject.layer;
			S.gameObject.SetActive(false);
			S.active = false;
			poolTopics.Add(S);
		}
	}
	/// <summary>
	/// This clear destroys both the active labels and the pooled ones.
	/// </summary>
	public void ClearTopicsAndPool() {
		foreach (ScreenTopic S in topics)
			DestroyImmediate(S.gameObject);
		foreach (ScreenTopic S in poolTopics)
			DestroyImmediate(S.gameObject);
		topics.Clear();
		keys.Clear();
		poolTopics.Clear();
	}
	/// <summary>
	/// Cleared labels are deactivated, renamed and queued for reuse; their text and anchors stay
	/// until the next Add overwrites them.
	/// </summary>
	public override void ClearTopics() {
		foreach (ScreenTopic S in topics) {
			S.gameObject.SetActive(false);
			S.gameObject.name = "EmptyTopic";
			S.active = false;
			poolTopics.Add(S);
		}
		topics.Clear();
		keys.Clear();
	}
	public override void ClearKey(int key) {
		int i = keys.IndexOf(key);
		if (i == -1)
			return;
		ScreenTopic S = topics[i];
		S.gameObject.SetActive(false);
		S.gameObject.name = "EmptyTopic";
		S.active = false;
		topics.RemoveAt(i);
		keys.RemoveAt(i);
		poolTopics.Add(S);
	}
	/// <summary>
	/// An empty pool is refilled with another poolCount labels. An unkeyed or unknown key takes the
	/// first pooled label if no prefab was requested or the prefab matches. Otherwise the base
	/// method either finds the keyed label or instantiates a new one.
	/// </summary>
	protected override ScreenTopic GetOrCreateTopic(int key = -1, TextMeshPro prefab = null) {
		if (poolTopics.Count == 0)
			CreatePool();
		if (key == -1 || keys.IndexOf(key) == -1) {
			if (poolTopics.Count > 0 && (prefab == null || poolTopics[0].prefab == prefab)) {
				ScreenTopic S = poolTopics[0];
				S.key = key;
				S.active = true;
				poolTopics.RemoveAt(0);
				topics.Add(S);
				keys.Add(key);
				return S;
			}
		}
		return base.GetOrCreateTopic(key, prefab);
	}
}
