/*
 * Positions and orients a Unity object for a date. SetJD computes position and rotation through
 * virtual methods that subclasses override, writes them to the transform, and raises OnDateChange.
 * UpdateScale sizes the body from radius and its scale factors. If the object is inactive, both
 * calls are stored and replayed in OnEnable.
 */
using UnityEngine;
using System;

public class CalcOrbital : MonoBehaviour
{
	/// <summary>
	/// Receives the computed position and this instance; its return value is used as the final
	/// position.
	/// </summary>
	public delegate Vector3 OverridePositionDelegate(Vector3 Position, CalcOrbital Calc);
	
	//--------------------------------------
	
	public delegate Vector3 OverrideScaleDelegate(CalcOrbital Calc);

	//--------------------------------------

	public delegate void DateEventHandler();
	public event DateEventHandler OnDateChange;
				
	//##### public vars #####
	
	#region "public vars"
	
	[NonSerialized]
	public float radius;
	
	[NonSerialized]
	public float radiusRelative;
	
	[NonSerialized]
	public float smAxis;
	
	[NonSerialized]
	public float axialTilt;		//degrees

	[NonSerialized]
	public Vector3 axialTiltAxis;
	
	[NonSerialized]
	public float orbitalPeriod;
	
	[NonSerialized]
	public float rotationStart;
	[NonSerialized]
	public float rotationPeriod;
	
	[NonSerialized]
	public float radiusScaleX = 1;
	
	[NonSerialized]
	public float radiusScaleY = 1;
	
	[NonSerialized]
	public Vector3 position;
	
	[NonSerialized]
	public float rotation;
	
	/// <summary>
	/// This is the shared orbital state object that subclasses fill during CalcJDPosition.
	/// </summary>
	[NonSerialized]
	public OrbitalPos _orbital;
	
	[NonSerialized]
	public double jd;
	
	[NonSerialized]
	public double jdPlus;

	/// <summary>
	/// When set, this replaces GetScaleVectorRadius in UpdateScale. The static GetScaleVector
	/// methods below match its signature.
	/// </summary>
	public OverridePositionDelegate OverridePosition;

	public OverrideScaleDelegate OverrideScale;
	
	/// <summary>
	/// If this is assigned, rotation and scale go to it instead of this transform, while position
	/// always goes to this transform.
	/// </summary>
	public Transform ScaleAndRotateObject;

	/// <summary>
	/// These pending flags let SetJD and UpdateScale defer work while the component is inactive.
	/// Only the last requested date is kept.
	/// </summary>
	bool updatePendingJD = false;
	
	double updatePendingJDVal = 0;
	
	bool updatePendingScale = false;

	#endregion
	
	//--------------------------------------
	//##### public functions #####
	//--------------------------------------
	
	#region "public functions"
	
	public CalcOrbital()
	{
		axialTilt      = 0;
		axialTiltAxis  = Vector3.right;
		position       = Vector3.zero;
		rotation       = 0;
		_orbital       = new OrbitalPos();
		jd             = 0;
		jdPlus         = 0;
	}
	
	public void SetJD(double _jd, bool _alsoDisabled = false)
	{
		// Passing _alsoDisabled forces the update on an inactive object. Otherwise the date is
		// stored and SetJD returns.
		if(!isActiveAndEnabled && !_alsoDisabled) {

			updatePendingJD = true;
			updatePendingJDVal = _jd;

			return;
		}

		updatePendingJD = false;

		// jd must be set before CalcJDPosition runs, because CalcMoon compares its argument with
		// jd. Rotation is computed after position for the same reason.
		jd         = _jd;
		position   = CalcJDPosition(_jd);
		rotation   = CalcJDRotation(_jd);
		this.transform.localPosition = position;

		// In the quaternion product, the spin of rotation + 270 degrees about local up is applied
		// first, then the tilt about axialTiltAxis.
		if(ScaleAndRotateObject != null)
			ScaleAndRotateObject.localRotation     = Quaternion.AngleAxis(axialTilt, axialTiltAxis) * Quaternion.AngleAxis( rotation + 270, Vector3.up );
		else
			this.transform.localRotation     = Quaternion.AngleAxis(axialTilt, axialTiltAxis) * Quaternion.AngleAxis( rotation + 270, Vector3.up );
		
		// The event fires only after the transform is updated, so handlers see the new date and
		// pose.
		if (OnDateChange != null)
	        OnDateChange();
	}
	
	public virtual void UpdateScale() {

		// This uses the same deferral as SetJD; OnEnable calls UpdateScale again if the flag is
		// set.
		if(!isActiveAndEnabled) {

			updatePendingScale = true;

			return;
		}

		updatePendingScale = false;

		if( OverrideScale != null) {

			SetScale( OverrideScale(this) );
			
		}else{

			SetScale( GetScaleVectorRadius(this) );
		}
	}

	/// <summary>
	/// This replays a deferred date first and then a deferred scale.
	/// </summary>
	protected virtual void OnEnable() {
		
		if(updatePendingJD) {

			SetJD(updatePendingJDVal);
		}

		if(updatePendingScale) {

			UpdateScale();
		}
	}
	
	public void SetScale(Vector3 _Scale) {
		
		if(ScaleAndRotateObject != null)
			ScaleAndRotateObject.localScale = _Scale;
		else
			this.transform.localScale = _Scale;
	}
	
	public Vector3 GetScale() {
		
		if(ScaleAndRotateObject != null)
			return ScaleAndRotateObject.localScale;
		else
			return this.transform.localScale;
	}
	
	public float GetScaleMax() {
		
		Vector3 scale = GetScale();
		return Mathf.Max(scale.x, scale.y, scale.z);
	}
	
	/// <summary>
	/// Both x and z use radiusScaleX and only y uses radiusScaleY. For Saturn: 58232 / 149597871 ≈
	/// 0.000389 AU, so x and z ≈ 0.000403 and y ≈ 0.000363.
	/// </summary>
	public Vector3 GetScaleVectorRadius() {
		
		return new Vector3(radius * radiusScaleX, radius * radiusScaleY, radius * radiusScaleX);
	}
	
	public Vector3 GetScaleVectorOne() {
		return new Vector3(radiusScaleX, radiusScaleY, radiusScaleX);
	}
	
	/// <summary>
	/// These static wrappers fit OverrideScaleDelegate, so they can be assigned to OverrideScale.
	/// </summary>
	public static Vector3 GetScaleVectorRadius(CalcOrbital Calc) {

		return Calc.GetScaleVectorRadius();
	}
	
	public static Vector3 GetScaleVectorOne(CalcOrbital Calc) {

		return Calc.GetScaleVectorOne();
	}
	
	/// <summary>
	/// The base places the body at the origin; subclasses override this to compute a position.
	/// </summary>
	public virtual Vector3 CalcJDPosition(double _jd)
	{
		return Vector3.zero;
	}
	
	public virtual float CalcJDRotation(double _jd)
	{
		// A zero period means no spin. A negative period reverses the direction, and % keeps the
		// sign of its dividend.
		if(rotationPeriod == 0) return 0;
		// Example with a 0.67125 period and _jd = 1: 360 / 0.67125 ≈ 536.31, 536.31 % 360 =
		// 176.31, so the result is -176.31. With a period of -0.71833 the result is +141.16.
		return -1 * (float) ( ((360.00 * (_jd / rotationPeriod)) + rotationStart) % 360.00 );
	}
	
	#endregion
}
