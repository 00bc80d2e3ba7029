/*
 * Turns the orbit camera toward a target point, or a transform's position, as seen from the ground
 * pivot. UpdateOrbitMotionRotations works out the end rotation, and FindTweenStart drives a 0..1
 * DOTween progress value. CheckUpdate blends from the start rotation to the end one and pushes the
 * result into CameraOrbitMotion whenever progress, the ground transform, the ground position or
 * the target changes. Any OnOrbit event it did not cause itself, such as a user drag, clears the
 * target and disables the component; the handler is detached around its own SetRotation and
 * SendUpdates calls. In NearestAvailable mode the camera only turns enough to bring the target
 * into a band of angles derived from the field of view.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(CameraOrbitMotion))]
public class CameraOrbitMotionFinder : MonoBehaviour
{
	public bool enableTween = true;
	public float fov = 60f;
	public enum RotationType
    {
		Direct,//Does no checks and points the camera into the target
		NearestAvailable//Points the camera to the available area that is facing the closest to the target.
    }

	public RotationType rotationType;

	CameraOrbitMotion OrbitMotion;
	public Vector3 FindTarget;
	/// <summary>
	/// When set, its position overwrites FindTarget every frame.
	/// </summary>
	public Transform FindObject;
	public float observerOffset;
	public float groundSphereColliderRadius;
	public float groundSphereColliderOffset;
	public Transform ground;
	/// <summary>
	/// When set, replaces ground.position as the point the target direction is measured from.
	/// </summary>
	public Vector3? groundPosition;

	void Awake()
	{
		if(OrbitMotion == null) OrbitMotion = GetComponent<CameraOrbitMotion>();
		if(ground == null) ground = OrbitMotion.transform.parent;
	}
	void OnEnable()
	{
		// Removing before adding prevents a duplicate subscription when OnEnable runs again from
		// SetTarget.
		OrbitMotion.OnOrbit -= DisableOnOrbitMotion;
		OrbitMotion.OnOrbit += DisableOnOrbitMotion;

		// Progress is zero only after Clear or at first use, so re-enabling mid-tween does not
		// restart it.
		if (T_Find_Percent == 0)
		{
			FindTweenStart();
		}
	}
	void OnDisable()
	{
		Clear();

		OrbitMotion.OnOrbit -= DisableOnOrbitMotion;
	}

	bool updatePending;

	Matrix4x4 last_groundMatrix;
	Vector3? last_groundPosition;
	Vector3 last_targetPosition;

	void Update()
	{
        CheckUpdate();
	}
    public void CheckUpdate()
    {
        if (OrbitMotion == null) OrbitMotion = GetComponent<CameraOrbitMotion>();
        if (ground == null) ground = OrbitMotion.transform.parent;

        if (FindObject != null)
        {
            FindTarget = FindObject.position;
        }

        // Comparing the whole matrix catches any move, rotation or scale of the ground.
        if (last_groundMatrix != ground.localToWorldMatrix || last_groundPosition != groundPosition || last_targetPosition != FindTarget)
        {
            last_groundMatrix = ground.localToWorldMatrix;
            last_groundPosition = groundPosition;
            last_targetPosition = FindTarget;

            UpdateOrbitMotionRotations();
            updatePending = true;
        }

        if (updatePending)
        {
            Vector2 start = T_Find_RotationOnStart;
            Vector2 end = RotationFinal;
            Vector2 diff;

            // The end points are used exactly, and values in between use LerpAngle on each axis so
            // yaw wraps. Start 170 and end -170 at 0.5 give 180, not 0.
            if (T_Find_Percent == 0)
            {
                diff = start;
            }
            else if (T_Find_Percent == 1f)
            {
                diff = end;
            }
            else
            {
                diff = new Vector2(Mathf.LerpAngle(start.x, end.x, T_Find_Percent), Mathf.LerpAngle(start.y, end.y, T_Find_Percent));
            }
            // Detached so this component's own rotation change does not trigger
            // DisableOnOrbitMotion.
            OrbitMotion.OnOrbit -= DisableOnOrbitMotion;
            OrbitMotion.SetRotation(diff);
            OrbitMotion.SendUpdates(false, true);
            OrbitMotion.OnOrbit += DisableOnOrbitMotion;

            updatePending = false;
        }
    }
	Quaternion QRotationActual;
	Quaternion QRotationDirect;
	Quaternion QRotationFinal;


	Vector2 RotationActual;
	Vector2 RotationFinal;

	public void UpdateOrbitMotionRotations()
	{
		Vector3 groundPos = (this.groundPosition!=null?this.groundPosition.Value:ground.position);

		RotationActual = OrbitMotion.Rotation;

		// Euler order applies yaw about Y, then pitch about X, matching
		// CameraOrbitMotion.RotationToQuaternion with zero roll.
		QRotationActual = Quaternion.Euler(RotationActual.y, RotationActual.x, 0);

		RotationFinal = RotationActual;
		QRotationFinal = QRotationActual;

		// A target at the pivot has no direction, so the current rotation is kept.
		if (FindTarget == groundPos)
        {
			return;
        }
		QRotationDirect = Quaternion.LookRotation((FindTarget - groundPos).normalized, Vector3.up);
		// The direction is made relative to the ground's rotation and roll is dropped, because
		// orbit angles are local to the parent.
		QRotationDirect = Quaternion.Inverse(ground.rotation) * QRotationDirect;
		QRotationDirect = Quaternion.Euler(QRotationDirect.eulerAngles.x, QRotationDirect.eulerAngles.y, 0);

		if (rotationType == RotationType.Direct)
		{
			QRotationFinal = QRotationDirect;

			RotationFinal = Quaternion2OrbitMotionRotation(QRotationFinal);
			return;
		}

		float halfFOV = fov * .5f;


		Quaternion QRotationMove = QRotationDirect * Quaternion.Inverse(QRotationActual);

		float x = 0;
		float a0_1 = halfFOV;



		if (groundSphereColliderRadius > 0 && groundSphereColliderOffset > groundSphereColliderRadius)
		{
			// A sphere collider of the given radius and offset raises the inner bound x above
			// zero.
			x = halfFOV * CameraControl.CameraSphereSizePer(fov, groundSphereColliderOffset, groundSphereColliderRadius);
		}

		float d = Vector3.Distance(groundPos, FindTarget);
        // With an observer offset, both bounds are recomputed from it and from the pivot-to-target
        // distance d.
        if (observerOffset > 0)
        {
            float o = observerOffset * Deg.sin(x);
            if (o > d)
            {
                x = 180 - (90 - Deg.asin(d / observerOffset));
            }
            else
            {
                x = 180 - (90 - x) - Deg.acos(o / d);
            }

            o = observerOffset * Deg.sin(a0_1);
            if (o > d)
            {
                a0_1 = 180 - (90 - Deg.asin(d / observerOffset));
            }
            else
            {
                a0_1 = 180 - (90 - a0_1) - Deg.acos(o / d);
            }
        }

        // The allowed band runs from 20% to 80% of the way from x to the outer bound. With fov 60
        // and no collider or offset, x = 0 and the outer bound is 30, so the band is 6..24.
        float a0 = Mathf.Lerp(x, a0_1, 0.2f);
		float a1 = Mathf.Lerp(x, a0_1, 0.8f);


		float a = Quaternion.Angle(QRotationActual, QRotationDirect);
		// An angle of 50 is pulled to 24, and 3 is pushed out to 6. Anything already inside the
		// band leaves the camera where it is.
		if(a<a0)
        {
			a = a0;
        }
		else if(a>a1)
        {
			a = a1;
        }
        else
        {
            return;//Unchanged
        }

		QRotationFinal = Quaternion.Inverse(QRotationMove);

		float angle;
		Vector3 axis;
		QRotationFinal.ToAngleAxis(out angle,out axis);
		// Rotates back from the direct rotation toward the current one by the clamped angle a,
		// keeping the sense of the original move.
		QRotationFinal = Quaternion.AngleAxis(a * (Deg.normalize180(angle)>=0?1:-1), axis);
		QRotationFinal = QRotationFinal * QRotationDirect;

		RotationFinal = Quaternion2OrbitMotionRotation(QRotationFinal);
	}

	Vector3 normalize180(Vector3 v)
	{
		v.x = Deg.normalize180(v.x);
		v.y = Deg.normalize180(v.y);
		v.z = Deg.normalize180(v.z);
		return v;
	}

	public void SetTarget(Vector3 _Target)
	{
		// Re-setting the same target is ignored, so an active tween is not restarted.
		if (FindTarget == _Target) return;
		Clear();
		FindTarget = _Target;
		// Calling OnEnable again restarts the tween for the new target after Clear has reset
		// progress.
		if (isActiveAndEnabled) OnEnable();
	}
	public void SetTarget(Transform _Target)
	{
		if (FindObject == _Target) return;
		Clear();
		FindObject = _Target;
		FindTarget = _Target.position;
		if (isActiveAndEnabled) OnEnable();
	}

	void LateUpdate()
	{
	}


	Tweener T_Find;
	float T_Find_Percent = 0;
	Vector2 T_Find_RotationOnStart;
	void FindTweenStart()
	{
		UpdateOrbitMotionRotations();
		T_Find_Percent = 0;
		T_Find_RotationOnStart = RotationActual;
		if (RotationActual == RotationFinal)
		{
			T_Find_Percent = 1;
			return;
		}

		// Duration in seconds grows with the angle to cover: 1-(1-angle/180)³. A 90 degree turn
		// takes 0.875 s and 180 takes 1 s. Small turns are floored at 0.2 s, for example 10
		// degrees would be 0.158.
		float per = (1-Mathf.Pow((1-Quaternion.Angle(QRotationActual, QRotationFinal)/180f), 3))*1f;
		if (per < .2f) per = .2f;

		if (T_Find != null)
		{
			T_Find.Kill();
			T_Find = null;
		}

		T_Find = DOTween.To(delegate ()
		{
			return T_Find_Percent;
		},
		delegate (float v)
		{
			T_Find_Percent = v;
			// Each tween step only marks work; the rotation is applied in CheckUpdate.
			updatePending = true;
		},
		1, per).SetEase(Ease.OutCubic);

	}

	/// <summary>
	/// Any outside orbit change ends the search, so user input wins over the automatic turn.
	/// </summary>
	void DisableOnOrbitMotion()
    {
		Clear();

		enabled = false;
	}
	void Clear()
    {
		if (T_Find != null)
		{
			T_Find.Kill();
			T_Find = null;
		}
		T_Find_Percent = 0;

		// Resetting the target also resets the change detection in CheckUpdate's next comparison.
		FindTarget = Vector3.zero;
		FindObject = null;
	}

	static Vector2 Quaternion2OrbitMotionRotation(Quaternion q)
    {
		// Euler y becomes yaw and x becomes pitch. A pitch beyond ±90 is folded back by turning
		// the yaw around 180, as in CameraOrbitMotion.NormalizeOrbitRotation but without roll.
		Vector2 x = new Vector2(Deg.normalize180(q.eulerAngles.y), Deg.normalize180(q.eulerAngles.x));
		if(x.y > 90)
        {
			x.y = 180 - x.y;
			x.x = x.x + 180;
			if(x.x > 180)
            {
				x.x -= 360;
            }
		}
		else if (x.y < -90)
		{
			x.y = -180 - x.y;
			x.x = x.x + 180;
			if (x.x > 180)
			{
				x.x -= 360;
			}
		}

		return x;
	}
}
