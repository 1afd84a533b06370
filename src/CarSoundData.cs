/*
 * Motor sound settings of one car: the gear change speeds as fractions of the car's top boost
 * speed, the pitch range of the low and high revs (base plus a step per gear), and the volume of
 * the three motor layers at low and high revs.
 */
using UnityEngine;

[System.Serializable]
public class CarSoundData
{
	public float[] fSpeedCoefArray = { 0.2f, 0.4f, 0.6f, 0.8f, 1.0f };

	public float fPitchBaseMin = 0.6f;
	public float fAddedPitchMin = 0.05f;
	public float fPitchBaseMax = 1.2f;
	public float fAddedPitchMax = 0.05f;

	public float fVolumeRatioLow1 = 1.0f;
	public float fVolumeRatioLow2 = 0.2f;
	public float fVolumeRatioMid1 = 0.2f;
	public float fVolumeRatioMid2 = 1.0f;
	public float fVolumeRatioHigh1 = 0.0f;
	public float fVolumeRatioHigh2 = 0.5f;

	public float fMainVolume = 1.0f;
}
