/*
 * The loading scene's controller. GotoScene shows the loading scene first, and the loading scene
 * then loads the target scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScene : MonoBehaviour
{
	private static string sTargetScene;

	public static void GotoScene(string scene, string loadingScene)
	{
		sTargetScene = scene;
		SceneManager.LoadScene(loadingScene);
	}

	void Start()
	{
		SceneManager.LoadScene(sTargetScene);
	}
}
