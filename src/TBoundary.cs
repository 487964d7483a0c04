/*
 * Holds the current pan limits, which CameraControl narrows, beside underscored copies of the
 * constructor's limits; resetBoundaries restores them and clears the four flags.
 */
using UnityEngine;

public class TBoundary {

	public float XMin, XMax, ZMin, ZMax;
	public float _XMin, _XMax, _ZMin, _ZMax;

	public bool isXMin=false, isXMax=false, isZMin=false, isZMax=false;

	public TBoundary(float xMin, float xMax, float zMin, float zMax)
	{
		_XMin = XMin = xMin;
		_XMax = XMax = xMax;
		_ZMin = ZMin = zMin;
		_ZMax = ZMax = zMax;
	}

	public void resetBoundaries()
	{
		isXMax = isXMin = isZMax = isZMin = false;
		XMin = _XMin;
		XMax = _XMax;
		ZMin = _ZMin;
		ZMax = _ZMax;
	}
}
