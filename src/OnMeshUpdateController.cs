/*
 * Redraws this object's mesh whenever the tracker held by MainManager raises OnMeshUpdate, and
 * unhooks that handler when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnMeshUpdateController : MonoBehaviour
{

	private MeshFilter meshFilter;
	void Start ()
	{
		meshFilter = GetComponent<MeshFilter> ();
		// The handler is hooked only when a MeshFilter exists, because OnMeshUpdate writes to it
		// without a check.
		if (meshFilter != null) {
			MainManager.Instance.trackerBridge.DalraVexTracker.OnMeshUpdate += OnMeshUpdate;
		}
	}
	void OnMeshUpdate(Vector3[] vertices, int[] triangles, Vector2[] uv, Vector2[] uv2)
	{
		// Clear comes first, so the old triangles never index past a smaller new vertex array.
		meshFilter.mesh.Clear ();
		meshFilter.mesh.vertices = vertices;
		meshFilter.mesh.triangles = triangles;
		meshFilter.mesh.uv = uv;
		meshFilter.mesh.uv2 = uv2;
		meshFilter.mesh.RecalculateNormals ();
		meshFilter.mesh.RecalculateBounds ();
	}
	void OnDestroy()
	{
		// The tracker null check keeps removal from dereferencing a tracker that is already gone.
		if (MainManager.Instance.trackerBridge.DalraVexTracker != null && MainManager.Instance.trackerBridge.DalraVexTracker.OnMeshUpdate != null) {
			MainManager.Instance.trackerBridge.DalraVexTracker.OnMeshUpdate -= OnMeshUpdate;
		}
	}
}
