/*
 * Lists the two face effect kinds: glasses and a face mask.
 */
using UnityEngine;

public enum FaceEffect {
	Glasses,
	FaceMask
}
