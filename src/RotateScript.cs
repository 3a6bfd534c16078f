/*
 * Turns the object each physics step by v Euler degrees per second, in local space.
 */
using UnityEngine;
[ExecuteInEditMode]
public class RotateScript : MonoBehaviour {
	public Vector3 v ;
	void Start () {
		
	}
	void FixedUpdate () {
		this.transform.Rotate (v*Time.deltaTime);
	}
}
