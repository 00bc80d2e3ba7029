using UnityEngine;

// Elliptic orbit given in the plane of the parent's equator: the position is turned by the parent's axial tilt.
public class CalcElliptic2 : CalcElliptic
{
	Matrix4x4 axialMatrix = Matrix4x4.identity;

	public void InitAxialMatrix(float _tilt, Vector3 _axis)
	{
		axialMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(_tilt, _axis), Vector3.one);
	}

	protected override Vector3 ToParent(Vector3 _v)
	{
		return axialMatrix.MultiplyVector(_v);
	}
}
