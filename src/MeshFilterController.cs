/*
 * Each frame, rebuilds this object's mesh from the vertex, triangle and two UV arrays of the first
 * Tracker found in the scene.
 */
using UnityEngine;

public class MeshFilterController : MonoBehaviour
{
	private Tracker DalravexTracker;
	private MeshFilter m_MeshFilter;
	void Start ()
	{
		m_MeshFilter = GetComponent<MeshFilter> ();
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.Euler (Vector3.zero);
		// Resets local placement and shrinks the object to one hundredth of its size, so tracker
		// vertex units display at that scale.
		transform.localScale = new Vector3 (0.01f, 0.01f, 0.01f);
		DalravexTracker = GameObject.FindObjectOfType<Tracker> ();
	}
	void Update ()
	{
		if (m_MeshFilter != null && DalravexTracker != null) {
			m_MeshFilter.mesh.Clear();
			m_MeshFilter.mesh.vertices = DalravexTracker.Vertices;
			m_MeshFilter.mesh.triangles = DalravexTracker.Triangles;
			m_MeshFilter.mesh.uv = DalravexTracker.TexCoords1;
			m_MeshFilter.mesh.uv2 = DalravexTracker.TexCoords2;
			m_MeshFilter.mesh.RecalculateNormals ();
			m_MeshFilter.mesh.RecalculateBounds ();
		}
	}



}
