/*
 * Draws a selection outline around either a SolarBody or a fixed world point. The outline is four
 * mirrored Vectrosity line quadrants that blend between a circle and a hexagon. Each LateUpdate
 * works out the scale, the rotation and the circle-to-hex blend from the camera distance and the
 * on-screen size. It recomputes the line points only when the LOD, blend or offset changed, then
 * calls the base LateUpdate; UpdateOnChange draws the lines with the current camera. SetTarget
 * overloads store the target and color, mark the transform changed and run LateUpdate at once, and
 * disabling clears the target, destroys the lines and unsets the tween.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Vectrosity;

public class SelectionBox : ObjectViewUpdater
{
	public SelectionBox.Type type;
	Lines lines = new Lines();
	float weight = 2f;
	public Material material;
	Color color;
	public Vector3? target;
	public SolarBody body;
	Matrix4x4 bodyModelMatrix;
	public static CircHexPoints PointsSource;
	/// <summary>
	/// Fraction of screen height below which a body's box stops shrinking and switches to hex mode.
	/// </summary>
	float minScreenSize = .03f;
	/// <summary>
	/// Extra margin, as a fraction of scale and in pixels, added to the box size in LateUpdate.
	/// </summary>
	float offsetPercent = 0, offsetPX = 0;
	[NonSerialized]
	public SimpleTweenValue hexTween = new SimpleTweenValue();

	/** Type. */
	public enum Type
	{
		Circ,
		Hex,
		CircHexTween,
	}

	/**
	 * Lines.
	 */
	public class Lines
	{
		public string name = "HexLine";
		/// <summary>
		/// One line per quadrant: UpdateLines computes list[0] and mirrors it across x, y and both
		/// axes.
		/// </summary>
		Vectrosity.VectorLine[] list = new Vectrosity.VectorLine[4];
		public float weight;
		public int layer;
		public Color color;
		public Transform transform;
		public Material material;

		public void Destroy()
		{
			// Resetting lastLOD and lastHexP makes the next UpdateLines call rebuild instead of
			// returning early.
			DestroyLines();
			lastLOD = -1;
			lastHexP = -1f;
		}

		void DestroyLines()
		{
			for(int i=0; i<list.Length; i++)
			{
				if(list[i] != null)
					VectorLine.Destroy(ref list[i]);
				list[i] = null;
			}
		}
		
		VectorLine CreateLine(int points)
		{
			var line = new VectorLine(name+"_Single", new List<Vector3>(points), weight, LineType.Continuous, Joins.Fill);
			line.drawTransform = transform;
			line.texture = material.mainTexture;
			line.continuousTexture = true;
			line.joins = Joins.Fill;
			if(material != null)
			{
				material.SetColor("_TintColor", color);
				line.material = material;
			}
			return line;
		}

		int lastLOD = -1;
		float lastHexP = -1f;
		float lastHexOff = -1f;
		/// <summary>
		/// Returns true only when the points were recomputed, so the caller can mark the transform
		/// changed; unchanged LOD, hexP and hexOff return false and leave the lines untouched.
		/// </summary>
		public bool UpdateLines(int LOD, float hexP, float hexOff)
		{
			if(LOD == lastLOD && lastHexP == hexP && lastHexOff == hexOff)
				return false;
			lastLOD = LOD;
			lastHexP = hexP;
			lastHexOff = hexOff;
			var lod = CircHexPoints.A.LODs[LOD];
			Vector2[] circ = lod.circTR;
			Vector2[] hex = lod.hexTR;
			// A new LOD with a different circle point count destroys all four lines so they are
			// recreated at the new size.
			if(list[0] != null && circ.Length != list[0].points3.Count)
				DestroyLines();
			if(list[0] == null)
			{
				list[0] = CreateLine(circ.Length);
				list[1] = CreateLine(circ.Length);
				list[2] = CreateLine(circ.Length);
				list[3] = CreateLine(circ.Length);
			}
			float circP = 1f - hexP;
			float _off = .5f*.3f;
			for(int i=0; i<circ.Length; i++)
			{
				// Blends each circle point with its hex point, which is shifted by _off+hexOff and
				// divided by 1+hexOff; with hexP 0.25 the point is 75% circle and 25% shifted hex.
				var pos = new Vector3(
						 circ[i].x*circP + (hex[i].x+_off+hexOff)/(1f+hexOff)*hexP
						,circ[i].y*circP + (hex[i].y+_off+hexOff)/(1f+hexOff)*hexP
						);
				list[0].points3[i] = pos;
				list[1].points3[i] = new Vector3(-pos.x,  pos.y);
				list[2].points3[i] = new Vector3( pos.x, -pos.y);
				list[3].points3[i] = new Vector3(-pos.x, -pos.y);
			}
			return true;
		}

		public void SetColor(Color _color, Material _material)
		{
			// Skips the work when nothing changed; _TintColor is set on the material itself, so
			// every line using it takes the new tint.
			if(color == _color && material == _material)
				return;
			color = _color;
			material = _material;
			material.SetColor("_TintColor", color);
			if(list != null)
				foreach(var i in list)
					if(i != null)
						i.material = material;
		}

		public void Draw(Camera camera)
		{
			foreach(var i in list)
			{
				if(i != null)
				{
					VectorLine.SetCamera3D(camera);
					if(i.layer != layer)
						i.layer = layer;
					i.color = color;
					i.Draw3D();
				}
			}
		}
	}

	/// <summary>
	/// Clearing the point target makes LateUpdate take the body branch, which also supplies the
	/// camera and layer; running LateUpdate now places the box at once.
	/// </summary>
	public void SetTarget(SolarBody _target, Color _color)
	{
		target = null;
		body = _target;
		color = _color;
		transform.hasChanged = true;
		LateUpdate();
	}

	/// <summary>
	/// With no body, the camera and layer must be passed in, since LateUpdate has nowhere else to
	/// take them from.
	/// </summary>
	public void SetTarget(Vector3? _target, Color _color, Camera _camera, int layer)
	{
		target = _target;
		body = null;
		color = _color;
		camera = _camera;
		gameObject.layer = layer;
		transform.hasChanged = true;
		LateUpdate();
	}

	public void SetTarget(StarInfo _target, Color _color)
	{
		SetTarget(_target.Pos3D, _color, Control.A.camera.Camera_Stars, LayerMask.NameToLayer("Stars"));
	}

	protected override void LateUpdate()
	{
		if(body == null && target == null)
			return;
		// Body has died
		if(body != null && !body.isActiveAndEnabled)
			return;

		if(body != null)
		{
			camera = body.camera;
			gameObject.layer = body.gameObject.layer;
			// A moved or rescaled body model marks the transform changed even when the box values
			// stay the same.
			if(bodyModelMatrix != body.Model.localToWorldMatrix)
			{
				bodyModelMatrix = body.Model.transform.localToWorldMatrix;
				transform.hasChanged = true;
			}
			target = body.transform.position;
		}

		if(camera == null)
			return;

		float dist = Vector3.Distance(camera.transform.position, target.Value);
		// Corner case, target is camera position
		if(dist < .001f)
			return;

		float hexP = 0f;
		switch(type)
		{
		case Type.Circ:
			hexP = 0f;
			break;
		case Type.Hex:
			hexP = 1f;
			break;
		case Type.CircHexTween:
			hexP = hexTween.v;
			break;
		}

		float sizeScreenPercentForThreshold = 1f;
		bool smallerFix = false;
		if(body != null && body.Model.gameObject.activeSelf)
		{
			// The model's average scale stands for its radius, widened by the sphere's or comet's
			// border offset.
			float avgBodyScalePercent = (body.Model.transform.localScale.x + body.Model.transform.localScale.y + body.Model.transform.localScale.z) / 3f;
			if(body.ModelSphere != null)
				avgBodyScalePercent *= 1 + body.ModelSphere.borderOffset;
			else if(body.ModelComet != null)
				avgBodyScalePercent *= 1 + body.ModelComet.borderOffset;
			float finalOuterRadPercent = avgBodyScalePercent;
			// Nothing is updated when the camera is inside the body's outer radius.
			if(finalOuterRadPercent > dist)
				return;
			float sizePX = CameraControl.CameraSphereSizePX(camera.fieldOfView, dist, finalOuterRadPercent);
			float sizeQuadPX = CameraControl.CameraQuadSizePX(camera.fieldOfView, dist)*2*finalOuterRadPercent;
			float sizeScreenPercent = sizePX/Screen.height;
			sizeScreenPercentForThreshold = sizeQuadPX/Screen.height;

			// Ratio of the sphere's projected size to the quad size at that distance.
			float scale = sizePX/sizeQuadPX;

			// Once we hit a minimal size
			if(sizeScreenPercent < minScreenSize) {
				// Example: with minScreenSize .03 and a 1000 px screen, sizePX becomes 30 and the
				// scale grows by .03/sizeScreenPercent to hold that size.
				scale = minScreenSize/sizeScreenPercent;
				sizeScreenPercent = minScreenSize; // then we want to update the scale so we don't get recalculation
				sizePX = minScreenSize*Screen.height; // this is used for interpolation below
				hexP = 1f; // and we want to switch to hex mode
				smallerFix = true;
			}

			// Apply Offset
			scale *= 1f + offsetPercent;

			// Add in borders
			scale *= (sizePX+offsetPX+weight/2f)/sizePX;

			// Apply
			transform.localScale = Vector3.one*finalOuterRadPercent * scale;

			// Calculate the HexP multiplier
			sizeScreenPercentForThreshold = sizeScreenPercentForThreshold * scale / .15f;
			// Bodies without a sphere model are always drawn as hexagons.
			if(body.ModelSphere == null)
				hexP = 1f;
		}
		else
		{
			// A point target has no size, so the box keeps a constant minScreenSize on screen in
			// hex mode.
			float threshold = minScreenSize;
			float sizePX = minScreenSize*Screen.height;
			float sizeOne = minScreenSize/(CameraControl.CameraQuadSizePer(camera.fieldOfView, dist)*2);
			sizeOne *= 1f + offsetPercent;
			
			// Add in borders
			sizeOne *= (sizePX+offsetPX+weight/2f)/sizePX;
			
			hexP = 1f;
			transform.localScale = Vector3.one*sizeOne;
			sizeScreenPercentForThreshold = threshold / .15f;
			smallerFix = true;
		}

		transform.position = target.Value;

		var camRot = camera.transform.rotation;
		var circRot = Quaternion.LookRotation(transform.position - camera.transform.position, camera.transform.up);
		var midRot  = Quaternion.Lerp(circRot, camRot, 0.5f);
		// hexP 0 faces along the camera-to-target line; hexP 1 matches the camera rotation when
		// the box is clamped to minimum size, and otherwise sits halfway between the two.
		transform.rotation = Quaternion.Lerp(circRot, smallerFix ? camRot : midRot, hexP);

		lines.name = name+"_"+transform.parent.name;
		lines.weight = weight;
		lines.layer = gameObject.layer;
		lines.transform = transform;
		lines.SetColor(color, material);
		// Only an active sphere model supplies a LOD; anything else uses LOD 0.
		int LOD = body != null && body.ModelSphere != null && body.ModelSphere.isActiveAndEnabled
							? body.ModelSphere.LOD : 0;
		if(lines.UpdateLines(LOD, hexP, sizeScreenPercentForThreshold))
			transform.hasChanged = true;

		base.LateUpdate();
	}

	void Clear()
	{
		target = null;
		body = null;
		lines.Destroy();
		if(hexTween != null)
			hexTween.Unset();
	}

	void OnDisable()
	{
		Clear();
	}

	protected override void UpdateOnChange()
	{
		lines.Draw(camera);
	}
}
