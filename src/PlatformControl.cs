/*
 * On Awake, keeps this object active only when its onTablet flag matches IntroScript.tablet.
 */
using UnityEngine;

public class PlatformControl : MonoBehaviour
{
    public bool onTablet;

    void Awake ()
    {
        if(IntroScript.tablet)
        {
            gameObject.SetActive(onTablet);
        }
        else
        {
            gameObject.SetActive(!onTablet);
        }
    }
}
