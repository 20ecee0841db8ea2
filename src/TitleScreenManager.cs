using UnityEngine;
using UnityEngine.SceneManagement;

public class TitleScreenManager : MonoBehaviour
{
	void Start()
	{
		
	}

	/// <summary>
	/// Loads by build index, replacing all open scenes.
	/// </summary>
	public void LoadScene(int levelIndex)
	{
		SceneManager.LoadScene(levelIndex);
	}
}
