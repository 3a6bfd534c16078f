/*
 * On Start, begins loading the scene named Main asynchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadMainController : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		loadTryScene();
	}
	void loadTryScene() {
		SceneManager.LoadSceneAsync ("Main");
	}
}
