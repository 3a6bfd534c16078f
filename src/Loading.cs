/*
 * Destroys its own object in Awake; destroyLoading removes the object in the static target field,
 * then every Loading instance still found in the scene.
 */
using UnityEngine;

public class Loading : MonoBehaviour
{
	public static GameObject target;

	void Awake ()
	{
		Destroy (gameObject);
	}
	void Start ()
	{
	}
	public static void destroyLoading ()
	{
		if (target != null) {
			DestroyImmediate (target.gameObject);
			target = null;
		}
		Loading[] array = GameObject.FindObjectsOfType<Loading> ();
		if (array != null && array.Length > 0) {
			for (int i = array.Length-1; i>=0; i--) {
				if(array[i]!=null)
				{
					DestroyImmediate(array[i].gameObject);
					array[i] = null;
				}
			}
			array = null;
		}
	}
}
