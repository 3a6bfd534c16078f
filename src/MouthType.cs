/*
 * Distinguishes an ordinary mouth from a special lip makeup effect.
 */
using UnityEngine;

public enum MouthType
{
	Normal,
	SpecialLipMakeup
}
