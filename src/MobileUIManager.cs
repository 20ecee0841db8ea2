/*
 * A component whose Start and Update methods are both empty.
 */
using UnityEngine;

public class MobileUIManager : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
