/*
 * Switches scenes through a loading scene. The static LoadScene stores the target index in a
 * static field and opens the scene at loadingSceneIndex. That scene's instance of this component
 * reads the field in Start, fades its icon in, loads the target with activation held back, and
 * then fades out before activating it. LoadSceneAdditive instead loads a scene on top of the
 * active one and unloads the old scene once the load completes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using UnityEngine.SceneManagement;

public class LoadingScreenManager : MonoBehaviour
{
	public static int sceneToLoad = -1;
	public Image loadingIcon;
	static int loadingSceneIndex = 0;

	[Header ("Timing Settings")]
	public float waitOnLoadEnd = 0.25f;
	public float fadeDuration = 0.25f;
    	
	public static void LoadScene (int levelNum, bool clean = false)
	{
		Application.backgroundLoadingPriority = ThreadPriority.High;
		sceneToLoad = levelNum;
		
		//Kill loading screen hook ///IMPORTANT///
		if(levelNum == 1)
		{
			if(Reset_GameManager.instance){ GameObject.Destroy(Reset_GameManager.instance.gameObject); }
			if(clean && GlobalGameManager.instance){ GameObject.Destroy(GlobalGameManager.instance.gameObject); GlobalGameManager.instance = null; }
		}
		SceneManager.LoadScene (loadingSceneIndex);
	}
			
	public static IEnumerator LoadSceneAdditive(int nextLevel)
	{
		string currentScene = SceneManager.GetActiveScene().name;
		AsyncOperation async = SceneManager.LoadSceneAsync (nextLevel, LoadSceneMode.Additive);
		async.allowSceneActivation = true;
		yield return async;
		SceneManager.UnloadScene (currentScene);
	}
				
	void Start ()
	{
		// WaitForSeconds runs on scaled time, so a time scale left at zero would stall LoadAsync
		// forever.
		Time.timeScale = 1;
		// A negative value means LoadScene never set a target, so loading falls back to scene 1.
		if (sceneToLoad < 0) 
		{
			sceneToLoad = 1;

			//fullscreen fix
			if(Screen.fullScreen)
			{
				Cursor.visible = false;
				Cursor.lockState = CursorLockMode.Locked;
			}
		}
		// A zero duration hides the icon at once, so FadeIn starts from fully transparent.
		loadingIcon.CrossFadeAlpha (0f, 0f, false);
		StartCoroutine (LoadAsync (sceneToLoad));
	}
	
	IEnumerator LoadAsync (int levelNum)
	{
		FadeIn ();
		yield return new WaitForSeconds (fadeDuration);

		AsyncOperation async = SceneManager.LoadSceneAsync (levelNum, LoadSceneMode.Single);
		async.allowSceneActivation = false;

		// While activation is held back, progress stops at 0.9. This loop therefore waits for the
		// load to finish without switching scenes.
		while (async.progress < 0.9f) 
		{
			yield return null;
		}
			yield return new WaitForSeconds (0.25f);
			FadeOut ();
			yield return new WaitForSeconds (fadeDuration);
			async.allowSceneActivation = true;
	}
	
	void FadeIn ()
	{
		loadingIcon.CrossFadeAlpha (1, fadeDuration, false);
	}
	
	void FadeOut ()
	{
		loadingIcon.CrossFadeAlpha (0, fadeDuration, false);
	}
}
