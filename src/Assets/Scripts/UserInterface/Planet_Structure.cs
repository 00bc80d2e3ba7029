/*
 * Extends the planet system view to show a body's inner structure. On enable it hands the body to
 * the shared planet structure controller and hides the real body. It then keeps the structure
 * model matched to that body's position, scale, rotation and layer. Two lights aim at the model
 * from opposite sides, and the near camera preset orbits at a fixed angle to the model.
 */
using UnityEngine;


public class ViewPlanetStructure : ViewPlanetSystem
{
	public new const string ID = "planetStructure";

	public Light lightBack;
	
	// Body Structure
	public SC_PlanetStructure_Body structureBody;

	Quaternion lookRotationDirect;

	void Construct() { }
	public ViewPlanetStructure(string id): base(id) { Construct(); }
	public ViewPlanetStructure(): base("planetStructure") { Construct(); }
	
	protected override void OnEnable()
	{
		base.OnEnable();
		// Without a body nothing is set up here, but OnDisable still clears the controller.
		if (body.v == null) return;

		// Depend on ugo.body
		lightBack.gameObject.SetActive(true);
		Control.A.planetStructure.body.v = body.v;

		structureBody = Control.A.planetStructure.structureBody;
		structureBody.OpenBodyTween(false, false);
		structureBody.OpenBodyTween(true, true);

		body.v.hideBody.Set(true, this);
		UpdateStructureBodyTransforms();
	}

	protected override void SetOrbitMotionRotatePreset(CameraActionZoom _cameraActionZoom, bool tween)
	{	
		// Near
		if(_cameraActionZoom == CameraActionZoom.Near)
		{
			
			Quaternion rot3 = Quaternion.identity;

			// Tilted
			float dirMultiplier = 1;
			// When the model is upside down relative to world up, the yaw and pitch offsets below
			// are mirrored.
			if(Vector3.Dot(structureBody.transform.up, Vector3.up) < 0) dirMultiplier = -1;
			
			lookRotationDirect = Quaternion.LookRotation(structureBody.transform.forward * -1, structureBody.transform.up);
			// Kept in a field because UpdateStructureBodyTransforms aims the main light with it;
			// it changes only when the Near preset runs.
			lookRotationDirect *= Quaternion.AngleAxis(45, Vector3.up);

			rot3 = lookRotationDirect;
			rot3 *= Quaternion.AngleAxis(50 * dirMultiplier, Vector3.up);
			rot3 *= Quaternion.AngleAxis(20 * dirMultiplier, Vector3.right);
			orbitMotion.SetLookRotation(rot3, !tween);
		}

		// Other
		else
		{
			base.SetOrbitMotionRotatePreset(_cameraActionZoom, tween);
		}
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();

		// Depend on ugo.body
		Control.A.planetStructure.ClearBody();
		lightBack.gameObject.SetActive(false);
	}
	
	protected override void LateUpdate()
	{
		// Must update if close
		if (!updatePending && cameraActionZoom == CameraActionZoom.None && !cameraActionRotate) return;

		base.LateUpdate();
		UpdateStructureBodyTransforms();
	}

	void UpdateStructureBodyTransforms()
	{
		if (body.v == null || body.v.ModelSphere == null) return;

		// Lights
		light.transform.rotation = lookRotationDirect;
		// Each light sits 5 units back from the model along its own forward direction, and the
		// back light sits on the opposite side.
		light.transform.position = structureBody.transform.position + light.transform.forward * -5;
		
		lightBack.transform.rotation = Quaternion.LookRotation(light.transform.forward * -1);
		lightBack.transform.position = structureBody.transform.position + lightBack.transform.forward * -5;
		
		// Body
		structureBody.transform.position = body.v.transform.position;
		structureBody.transform.localScale = body.v.ModelSphere.transform.localScale;
		structureBody.transform.rotation = body.v.ModelSphere.transform.rotation;

		// Check Flare layer
		if (body.v.gameObject.layer != structureBody.gameObject.layer)
		{
			// Passing true to GetComponentsInChildren includes inactive children, so the whole
			// model hierarchy moves to the body's layer.
			foreach (Transform t in structureBody.gameObject.GetComponentsInChildren<Transform>(true))
				t.gameObject.layer = body.v.gameObject.layer;
		}
	}
}
