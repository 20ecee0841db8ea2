/*
 * Activates this object on Awake only if the saved Progress is at least 53, and hides it
 * otherwise.
 */
using UnityEngine;

public class FullGameControll : MonoBehaviour
{
	void Awake ()
	{
        int progress = PlayerPrefs.GetInt ("Progress");
        if(progress >= 53)
            gameObject.SetActive(true);
        else
            gameObject.SetActive(false);
	}
}
