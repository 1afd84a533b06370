using UnityEngine;

public static class MathUtils
{
	//----------------------------------------------
	// Ease in and out between from and to
	public static float Hermite(float fFrom, float fTo, float fT)
	{
		return Mathf.Lerp(fFrom, fTo, fT * fT * (3.0f - 2.0f * fT));
	}
	//----------------------------------------------
	// Greatest common divisor
	public static int GCD(int nA, int nB)
	{
		while (nB != 0)
		{
			int nTmp = nA % nB;
			nA = nB;
			nB = nTmp;
		}
		return nA;
	}
}
