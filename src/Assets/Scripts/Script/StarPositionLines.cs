/*
 * Picks a set of stars spread over distance and draws, for each, a line from the star down to the
 * y=0 plane, on to the origin and back. It fades these lines and the star topic labels by how
 * large each star's distance appears on screen. UpdateStarsList must run before the first
 * UpdateOnChange, because it fills starKeys and starKeysTopic. Selection changes and the two
 * Enable calls only record a change and set updatePending; UpdateOnChange then recomputes every
 * line and topic in one pass.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class StarPositionLines : ObjectViewUpdater {

	public ViewStarsNear view;
	public float weight = 2;
	public Material material;
	public Color colorDef;
	public Color colorSel;
	public Color colorOver;

	/// <summary>
	/// Sorted by Dist ascending, so index 0 is the nearest chosen star.
	/// </summary>
	public int[] starKeys;
	public List<int> starKeysTopic;
	StarPositionLine[] lines;
	public StarPositionLine lineSel, lineOver;

	/// <summary>
	/// Lines show for screen sizes between Ave - Rng and Ave + Rng, that is 0.20 to 0.90, and peak
	/// at 0.55.
	/// </summary>
	private float screenSizeAve = .55f;
	private float screenSizeRng = .35f;

	private float screenSizeTopicShowStart = .95f;
	private float screenSizeTopicShowFinish = .85f;

	private float screenSizeTopicHideStart = .25f;
	private float screenSizeTopicHideFinish = .15f;

	public void UpdateStarsList () {
		float dMin = 1;
		// A star at dMax gets s = 0.725 (Ave plus half the range) when the screen size equals
		// CameraQuadSizePer(60, STARSCAMERA_DIST_MAX).
		float dMax = (screenSizeAve + screenSizeRng / 2) / CameraControl.CameraQuadSizePer(60, ViewStarsNear.STARSCAMERA_DIST_MAX);
		int catCount = 14;
		int catStarsCountPer = 3;
		int maxCount = 500;

		StarInfo[] starsAll = new StarInfo[StarsList.StarKeysIndi.Length];
		for (int i = 0; i < StarsList.StarKeysIndi.Length; i++) {
			starsAll[i] = StarsList.Stars[StarsList.StarKeysIndi[i]];
		}
		// Highest AMagP first, so each band below is filled from those stars first.
		System.Array.Sort<StarInfo>(starsAll, (star0, star1) => { return star1.AMagP.CompareTo(star0.AMagP); });

		List<StarInfo> starsList = new List<StarInfo>();
		float d0 = Mathf.Log(dMin);
		float d1 = Mathf.Log(dMax);

		float cat0 = dMin;
		float cat1 = dMin;
		// Splits 1..dMax into 14 bands of equal width on a log scale. Because d0 = log 1 = 0, band
		// cat ends at dMax^(cat/14), so band 7 ends at the square root of dMax. Each band takes up
		// to 3 stars, main stars first.
		for (int cat = 1; cat <= catCount; cat++) {
			cat0 = cat1;
			cat1 = Mathf.Exp(d0 + ((d1 - d0) * ((float)cat / catCount)));
			int catCountAdded = 0;
			for (int i = 0; i < StarsList.StarKeysMain.Length && catCountAdded < catStarsCountPer; i++) {
				StarInfo star = StarsList.Stars[StarsList.StarKeysMain[i]];
				// y is stretched by 1.77, so stars far from the y=0 plane land in higher bands
				// than their Dist alone would give.
				Vector3 pos = new Vector3(star.Pos3D.x, star.Pos3D.y * 1.77f, star.Pos3D.z);
				float dist = pos.magnitude;
				if (dist > cat0 && dist <= cat1) {
					starsList.Add(star);
					catCountAdded++;
				}
			}
			for (int i = 0; i < starsAll.Length && catCountAdded < catStarsCountPer; i++) {
				StarInfo star = starsAll[i];
				// it's not main and not already added
				bool add = true;
				for (int ii = 0; ii < starsList.Count; ii++) {
					if (star.key == starsList[ii].key) {
						add = false;
						break;
					}
				}
				if (add) {
					Vector3 pos = new Vector3(star.Pos3D.x, star.Pos3D.y * 1.77f, star.Pos3D.z);
					float dist = pos.magnitude;
					if (dist > cat0 && dist <= cat1) {
						starsList.Add(star);
						catCountAdded++;
					}
				}
			}
		}

		StarInfo[] starsArr = starsList.ToArray();
		System.Array.Sort<StarInfo>(starsArr, (star0, star1) => { return star0.Dist.CompareTo(star1.Dist); });

		// 14 bands of 3 stars give at most 42, which is below the 500 cap.
		if (maxCount > starsArr.Length) {
			maxCount = starsArr.Length;
		}

		starKeys = new int[maxCount];
		for (int i = 0; i < maxCount; i++) {
			starKeys[i] = starsArr[i].key;
		}

		// Every main key comes first, followed by chosen keys not already present.
		starKeysTopic = new List<int>();
		for (int i = 0; i < StarsList.StarKeysMain.Length; i++) {
			starKeysTopic.Add(StarsList.StarKeysMain[i]);
		}
		for (int i = 0; i < starKeys.Length; i++) {
			if (starKeysTopic.IndexOf(starKeys[i]) == -1) {
				starKeysTopic.Add(starKeys[i]);
			}
		}
	}

	void CreateLinesList () {
		StarInfo[] starsAll = StarsList.Stars;

		lines = new StarPositionLine[starKeys.Length];
		for (int i = 0; i < starKeys.Length; i++) {
			lines[i] = new StarPositionLine(this, starsAll[starKeys[i]]);
		}
		lineSel = new StarPositionLine(this, null);
		lineSel.sel = true;
		lineOver = new StarPositionLine(this, null);
		lineOver.over = true;
	}

	void ClearLines () {
		foreach (StarPositionLine starLine in lines) {
			starLine.ClearLine();
		}
	}



	protected override void LateUpdate () {
		base.LateUpdate();
	}

	/// <summary>
	/// Removing before adding keeps a repeated OnEnable from subscribing twice; the direct call
	/// picks up the current selection.
	/// </summary>
	void OnEnable () {
		Control.A.stars.selection.starOver.change -= OnStarStats;
		Control.A.stars.selection.starOver.change += OnStarStats;
		Control.A.stars.selection.starSel.change -= OnStarStats;
		Control.A.stars.selection.starSel.change += OnStarStats;
		OnStarStats();
	}

	/// <summary>
	/// Also resets the topics and empties prioritizeStars, which UpdateOnChange keeps filled.
	/// </summary>
	void OnDisable () {
		// clear lines
		if (lines != null) {
			foreach (StarPositionLine starLine in lines) {
				starLine.ClearLine();
			}
			lineSel.ClearLine();
		}
		// topics
		Control.A.stars.starsTopics.SetDegKeysBase();
		// selection
		Control.A.stars.selection.starOver.change -= OnStarStats;
		Control.A.stars.selection.starSel.change -= OnStarStats;
		Control.A.stars.selection.prioritizeStars.Clear();
	}

	int starKeyOver = -1;
	int starKeySel = -1;
	/// <summary>
	/// The locals shadow the fields. Only a change in either key marks stats pending and requests a
	/// redraw.
	/// </summary>
	private void OnStarStats () {
		int starKeyOver = Control.A.stars.selection.starOver.v != null ? Control.A.stars.selection.starOver.v.key : -1;
		int starKeySel = Control.A.stars.selection.starSel.v != null ? Control.A.stars.selection.starSel.v.key : -1;
		if (this.starKeyOver != starKeyOver || this.starKeySel != starKeySel) {
			this.starKeyOver = starKeyOver;
			this.starKeySel = starKeySel;
			this.pendingStats = true;
			this.updatePending = true;
		}
	}

	private bool pendingStats = false;
	private bool enabledTopics = false;
	private bool enabledLines = false;
	private bool pendingTopics = false;
	private bool pendingLines = false;


	/// <summary>
	/// Repeated calls with the same value do nothing, as in EnableLines.
	/// </summary>
	public void EnableTopics (bool enable) {
		if (enabledTopics == enable) {
			return;
		}
		enabledTopics = enable;
		pendingTopics = true;
		updatePending = true;
	}
	public void EnableLines (bool enable) {
		if (enabledLines == enable) {
			return;
		}
		enabledLines = enable;
		pendingLines = true;
		updatePending = true;
	}








	private float zoomLast = -1;
	/// <summary>
	/// Reads starKeys[0], so starKeys needs at least one entry. starsShown is true once the camera
	/// is farther from the origin than the nearest chosen star.
	/// </summary>
	protected override void UpdateOnChange () {
		if (lines == null) {
			CreateLinesList();
		}

		Camera camera = this.camera;
		Vector3 cameraPos = camera.transform.position;
		float cameraDist = cameraPos.magnitude;
		bool starsShown = cameraDist > StarsList.Stars[starKeys[0]].Dist;

		// save state so we can update dirty
		zoomLast = view.orbitMotion.Zoom;
		pendingTopics = false;
		pendingLines = false;
		pendingStats = false;

		// get cam info
		float screenSize = CameraControl.CameraQuadSizePer(camera, cameraPos.magnitude);

		float screenSizeStart = screenSizeAve - screenSizeRng;
		float screenSizeFinish = screenSizeAve + screenSizeRng;

		for (int i = 0; i < lines.Length; i++) {
			StarPositionLine line = lines[i];
			float s = line.star.Dist * screenSize;

			line.opacity = 0;
			line.sel = false;
			line.over = false;

			if (enabledLines) {
				if (s > screenSizeStart && s < screenSizeFinish) {
					// Cubic ease: s = 0.55 gives 1. At s = 0.375 the ratio is 0.5, so opacity = 1
					// - 0.5^3 = 0.875. At 0.20 and 0.90 it reaches 0.
					line.opacity = 1 - Mathf.Pow(1 - Mathf.Clamp01(1-(Mathf.Abs(s - screenSizeAve) / screenSizeRng)), 3);
				}
				if (line.opacity > 0) {
					// v runs from 0 when the star's foot on y=0 is 0.3 camera distances from the
					// camera to 1 at 1.7. The farthest stars keep 35% of their opacity.
					float v = Mathf.Clamp01((Vector3.Distance(new Vector3(line.star.Pos3D.x, 0, line.star.Pos3D.z), cameraPos) - (cameraDist * .3f)) / (cameraDist * 1.4f));
					line.opacity = (line.opacity * 0.35f) + (line.opacity * 0.65f) * (1 - v);
				}

				// A hovered star goes to full opacity only if it was already visible. A selected
				// star shows fully whenever starsShown, even outside the window.
				if (line.star.key == starKeyOver) {
					line.over = true;
					line.opacity = (line.opacity > 0 ? 1 : 0);
				}
				else if (line.star.key == starKeySel) {
					line.sel = true;
					line.opacity = (starsShown ? 1 : 0);
				}
			}
			line.DrawCheck(camera);
		}

		// A selected star outside starKeys uses the shared lineSel. Otherwise lineSel is emptied,
		// which destroys its line.
		if (enabledLines && starKeySel != -1 && System.Array.IndexOf(starKeys, starKeySel) == -1 && starsShown) {
			lineSel.SetStar(StarsList.Stars[starKeySel]);
			lineSel.over = (starKeySel == starKeyOver);
			lineSel.DrawCheck(camera);
		} else {
			lineSel.SetStar(null);
		}


		Control.A.stars.selection.prioritizeStars.Clear();

		for (int i = 0; i < starKeysTopic.Count; i++) {
			StarInfo star = StarsList.Stars[starKeysTopic[i]];
			float s = star.Dist * screenSize;

			float opacity = 0;
			if (enabledTopics) {
				// With showSun set, key 0 shows fully whatever its size.
				if (star.key == 0 && Control.A.stars.particles.showSun == true) {
					opacity = 1;
				}
				else if (s > screenSizeTopicHideStart) {
					if (System.Array.IndexOf(StarsList.StarKeysMain, star.key) != -1 || s < screenSizeTopicShowFinish) {
						opacity = 1;
					}
					else {
						opacity = 1 - Mathf.Pow(Mathf.Clamp01((s - screenSizeTopicShowFinish) / (screenSizeTopicShowStart - screenSizeTopicShowFinish)), 2);
					}
				}
				else if (s > screenSizeTopicHideFinish) {
					opacity = Mathf.Pow(Mathf.Clamp01((s - screenSizeTopicHideFinish) / (screenSizeTopicHideStart - screenSizeTopicHideFinish)), 2);
				}
			}

			Color color = Control.A.stars.starsTopics.topicPrefab.color;
			if (opacity > 0) {
				// The first topic, the first main key, takes the selection color. Topics inside
				// the line window are tinted up to halfway toward it.
				if (i == 0) {
					color = Control.A.stars.starsTopics.selColor;
				}
				else if (s > screenSizeStart && s < screenSizeFinish) {
					color = Color.Lerp(color, Control.A.stars.starsTopics.selColor, (.5f) * (1 - Mathf.Pow(1 - Mathf.Clamp01(1 - (Mathf.Abs(s - screenSizeAve) / screenSizeRng)), 2)));
				}
				Control.A.stars.selection.prioritizeStars.Add(star.key);
			}

			// Hidden topics are also set, with alpha 0, which turns off those that left the range.
			color.a *= opacity;
			Control.A.stars.starsTopics.SetTopicColor(star.key, color);
		}
	}





	public class StarPositionLine {
		public StarPositionLines holder;
		public StarInfo star;
		VectorLine line;

		public float opacity;
		public bool over;
		public bool sel;
		public List<Color32> c32;

		List<Vector3> points;

		public StarPositionLine (StarPositionLines _holder, StarInfo _star) {
			holder = _holder;
			opacity = 1;

			points = new List<Vector3>();
			c32 = new List<Color32>(3);
			c32.Add((Color32)holder.colorDef);
			c32.Add((Color32)holder.colorDef);
			c32.Add((Color32)holder.colorDef);

			SetStar(_star);
		}

		/// <summary>
		/// Setting the same star again is a no-op. A star at the origin counts as no star. The
		/// points run star, its foot on y=0, origin and back to the star.
		/// </summary>
		public void SetStar (StarInfo _star) {
			if (star == _star) {
				return;
			}
			if (_star != null && _star.Pos3D == Vector3.zero) {
				_star = null;
			}
			star = _star;

			points.Clear();
			if (star != null) {
				points.Add(star.Pos3D);
				points.Add(new Vector3(star.Pos3D.x, 0, star.Pos3D.z));
				points.Add(Vector3.zero);
				points.Add(star.Pos3D);
			}

			if (star == null) {
				ClearLine();
				return;
			}

			// A line made later by CreateLine reads the points itself.
			if (line != null) {
				line.points3 = points;
			}
		}

		/// <summary>
		/// Returns false and destroys the line when opacity is 0 or there is no star. Color
		/// priority is over, then sel, then default.
		/// </summary>
		public bool DrawCheck (Camera camera) {
			if (opacity == 0 || star == null) {
				ClearLine();
				return false;
			}

			if (line == null) {
				CreateLine();
			}

			Color color = holder.colorDef;
			if (over) {
				color = holder.colorOver;
			}
			else if (sel) {
				color = holder.colorSel;
			}

			// The drop from the star to the plane is drawn at full opacity, and the other two
			// segments at 35%.
			float op0 = 1 * opacity;
			float op1 = .35f * opacity;
			float op2 = .35f * opacity;

			Color c;
			c = color;
			c.a *= op0;
			c32[0] = c;
			c = color;
			c.a *= op1;
			c32[1] = c;
			c = color;
			c.a *= op2;
			c32[2] = c;

			line.SetColors(c32);
			VectorLine.SetCamera3D(camera);

			// Keeps the line on the holder's layer, so layer culling treats both alike.
			if (line.layer != holder.gameObject.layer) {
				line.layer = holder.gameObject.layer;
			}

			line.Draw3D();

			return true;
		}

		public void CreateLine () {
			line = new VectorLine("", points, holder.weight, LineType.Continuous, Joins.Fill);
			line.name = "StarPositionLine_key" + star.key + "_" + star.NameComb;

			line.drawTransform = holder.transform;

			line.continuousTexture = true;
			line.joins = Joins.Fill;

			line.texture = holder.material.mainTexture;
			line.material = holder.material;
		}

		public void ClearLine () {
			if (line == null) {
				return;
			}
			VectorLine.Destroy(ref line);
			line = null;
		}
	}

}
