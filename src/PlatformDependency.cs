using UnityEngine;

public class PlatformDependency : MonoBehaviour
{
    /// <summary>
    /// One flag per platform, all on by default.
    /// </summary>
    public bool pc = true, mobile = true, web = true;
    // Use this for initialization
    void Start ()
    {
    }
}
