/*
 * Each frame, scales and places this object from the tracker's texture and image sizes.
 */
using UnityEngine;
using UnityEngine.UI;


public class VideoController : MonoBehaviour
{
	public Tracker Tracker;

	private float aspect;
	private Vector3 scale;
	private Vector3 offset;
	void Start ()
	{
	}
	void Update ()
	{
		if (Tracker != null) {
			float yRatio = (float)Tracker.TexHeight / Tracker.ImageHeight;

			float yScale = 100;
			float ratio = (float)Tracker.TexWidth / Tracker.TexHeight;
			float toSubtract = (float)(Tracker.TexWidth - Tracker.ImageWidth) / Tracker.TexWidth;

			// The negative x mirrors the image. With a 1024x1024 texture and a 640x480 image,
			// scale is about (-213.3, 213.3, 1) and offset about (40, -56.7, 100).
			scale = new Vector3 (-yScale * yRatio * ratio, yScale * yRatio, 1);
			offset = new Vector3 (yRatio * yScale * toSubtract * ratio / 2, (yScale - scale.y) / 2, 100);

			gameObject.transform.localScale = scale;
			gameObject.transform.position = offset;
		}
	}
}
