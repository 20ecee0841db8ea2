/*
 * Holds public object and script arrays; its Awake does nothing.
 */
using UnityEngine;

public class MacControl : MonoBehaviour
{
    public GameObject[] objs;
    public MonoBehaviour[] scripts;

    void Awake()
    {
    }
}
